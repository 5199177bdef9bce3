using UnityEngine;

/// <summary>
/// The pet that runs beside the heroine; id is its item id ("pet_heart", ...).
/// </summary>
public class PetSprite : MonoBehaviour
{
	public delegate void PetDelegate(PetSprite pet);
	/// <summary>
	/// Raised when the pet uses its skill.
	/// </summary>
	public static event PetDelegate EventActivated;

	public string id;
}
