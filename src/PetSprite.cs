using UnityEngine;

/// <summary>
/// The pet that runs beside the heroine; id is its item id ("pet_heart", ...). A tap on it uses its
/// skill once, the one its cut-scene shows: the heart heals her of her next hit, the protector kills
/// the enemies near her, the scream scares the carnivorous plants and birds ahead of her, the turret
/// fires at the enemies ahead of her.
/// </summary>
[RequireComponent(typeof(OTAnimatingSprite))]
public class PetSprite : MonoBehaviour
{
	public delegate void PetDelegate(PetSprite pet);
	/// <summary>
	/// Raised when the pet uses its skill.
	/// </summary>
	public static event PetDelegate EventActivated;

	public string id;
	/// <summary>
	/// Where it runs from the heroine.
	/// </summary>
	public Vector2 offset = new Vector2(-100, 80);
	/// <summary>
	/// How far from the heroine its skill reaches.
	/// </summary>
	public float reach = 480;
	public string attackFrameset = "attack";

	private bool used;

	public OTAnimatingSprite sprite
	{
		get { return GetComponent<OTAnimatingSprite>(); }
	}

	void Awake()
	{
		SpriteSheetMgr.RegisterType(this.GetType());
	}

	void OnDestroy()
	{
		SpriteSheetMgr.UnregisterType(this.GetType());
	}

	void Start()
	{
		sprite.onInput = OnTap;
	}

	void LateUpdate()
	{
		sprite.position = SelrorixGlobal.KGO.selrorixSprite.sprite.position + offset;
		if (!sprite.isPlaying)
			sprite.PlayLoop("ready");
	}

	private void OnTap(OTObject owner)
	{
		if (used)
			return;
		used = true;
		sprite.PlayOnce(attackFrameset);
		AKSprite heroine = SelrorixGlobal.KGO.selrorixSprite;
		if (id == "pet_heart")
			heroine.healer = this;
		foreach (ABBSprite ennemy in FindObjectsOfType<ABBSprite>())
		{
			Vector2 away = ennemy.sprite.position - heroine.sprite.position;
			if (ennemy._damages <= 0 || !ennemy.Collidable() || away.magnitude > reach)
				continue;
			if (id == "pet_protector" || (id == "pet_turret" && away.x > 0))
				ennemy.Kill();
			else if (id == "pet_scream" && away.x > 0 && ennemy is CarnivorPlant)
				((CarnivorPlant)ennemy).Scare();
		}
		if (id == "pet_scream")
			foreach (BirdBehaviour bird in FindObjectsOfType<BirdBehaviour>())
				if (bird.transform.position.x > heroine.transform.position.x)
					bird.HitOnce(1, 1);
		if (EventActivated != null)
			EventActivated(this);
	}
}
