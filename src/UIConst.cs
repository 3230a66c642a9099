/*
 * Panel names kept as constants, so code that refers to a panel shares one spelling of its name.
 */
using UnityEngine;

public class UIConst 
{
    public const string PackagePanel = "PackagePanel";
    public const string LotteryPanel = "LotteryPanel";
    public const string MainPanel = "MainPanel";
    public const string EnemyUI = "EnemyUI";
    public const string SettingPanel = "SettingPanel";
    public const string TalkPanel = "TalkPanel";
    public const string PlayerStateMainPanel = "PlayerStateMainPanel";
}
