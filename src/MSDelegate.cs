using UnityEngine;

/// <summary>
/// delegate manager를 이용하기 위함.
/// </summary>
public class MSDelegate
{
}
