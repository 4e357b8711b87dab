/*
 * GameScene에서 사용하는 Score 관련된 값들을 정의합니다.
 * PERFECT -> GREAT -> GOOD 순서 입니다.
 */
static class GameConst
{
    // 점수판정에 쓰이는 판정선
    public const float PLAYSCORE_GOOD_LIMIT = 0.275f;
    /// <summary>
    /// Limits shrink from GOOD to PERFECT, so PERFECT must stay the smallest.
    /// </summary>
    public const float PLAYSCORE_GREAT_LIMIT = 0.09625f;
    public const float PLAYSCORE_PERFECT_LIMIT = 0.04125f;

	// 판정값
	public const float JDG_PERFECT_VAL = 1.0f;
	/// <summary>
	/// Multipliers on OneNoteScore, e.g. a GREAT is worth 85.
	/// </summary>
	public const float JDG_GREAT_VAL = 0.85f;
	public const float JDG_GOOD_VAL = 0.7f;
	
	// 1노트의 점수
	public const float OneNoteScore = 100.0f;

	// 유닛페이즈의 값
    public const float UnitPhase = 10.0f;
	
	// 못맞춘 카운트 처리
	public const float NOT_MATCHED_VAL = 0.01f;
}
