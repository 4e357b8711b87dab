/*
 * A dTableView subtype that adds no members of its own.
 */
using UnityEngine;


public class PRNoticeTblView  : dTableView
{

}
