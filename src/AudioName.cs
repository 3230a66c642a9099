/// <summary>
/// Static string keys naming music and sound clips, passed to AudioManager play and stop calls.
/// </summary>
public class AudioName
{
    public static string 山霁浮古今 => "山霁浮古今";
    public static string 夜幕永不终结 => "夜幕永不终结";
    
    public static string 挥刀音效 => "挥刀";
    
    public static string 治疗音效 => "治疗";
    public static string 脚步 => "脚步";
    public static string 冲刺 => "冲刺";
}
