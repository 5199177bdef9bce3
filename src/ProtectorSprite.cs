/// <summary>
/// The protector pet, which circles the heroine and kills what it touches.
/// </summary>
public class ProtectorSprite : PetSprite
{
}
