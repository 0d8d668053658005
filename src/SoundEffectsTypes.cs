/// <summary>
/// None plays nothing: SoundEffectsController caps its pool at 0.
/// </summary>
public enum SoundEffectsTypes
{
    None,
    ButtonClick,
    GameOver,
    StonePress
}
