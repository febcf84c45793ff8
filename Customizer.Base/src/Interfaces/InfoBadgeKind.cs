namespace Customizer.Interfaces;

/// <summary>
/// The look of a tab's info badge.
/// </summary>
public enum InfoBadgeKind
{
    Attention,
    AttentionIcon,
    AttentionDot,
    Info,
    InfoIcon,
    InfoDot,
    Success,
    SuccessIcon,
    SuccessDot,
    Caution,
    CautionIcon,
    CautionDot,
    Critical,
    CriticalIcon,
    CriticalDot,
    Error
}
