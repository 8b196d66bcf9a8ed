/// <summary>
/// The parts of a character's avatar that effects are placed on.
/// </summary>
public enum AvatarPartTypes
{
    Root
}
