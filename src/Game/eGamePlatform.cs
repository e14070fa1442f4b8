/// <summary>
/// The platform part of a game's platform_code. Template codes index the scene's GameType list and
/// stay under G_PLATFORM_MINI_GAME; 6 is the VietChu game kept in Resources.
/// </summary>
public enum eGamePlatform
{
    G_PLATFORM_DRAG_AND_DROP = 1,
    G_PLATFORM_LVL1_2 = 2,
    G_PLATFORM_LVL_2_3 = 3,
    G_PLATFORM_LVL_4 = 4,
    G_PLATFORM_POINT_TYPE_1 = 5,
    G_PLATFORM_VIETCHU_BANNAU = 6,
    G_PLATFORM_LVL_2_7 = 7,
    G_PLATFORM_POINT_TYPE_2 = 8,
    G_PLATFORM_VIDEO = 9,
    G_PLATFORM_STORY_FLASHCARD = 10,
    G_PLATFORM_LVL_1_12 = 12,
    G_PLATFORM_LVL_2_14 = 14,
    G_PLATFORM_LVL_L2_15 = 15,
    G_PLATFORM_REMOTE_VIDEO = 18,
    G_PLATFORM_MINI_GAME = 20,
    G_PLATFORM_EXTRA_TRACING = 21,
    G_PLATFORM_EXTRA_RACING = 22,
    G_PLATFORM_STORY_LVL3 = 23
}
