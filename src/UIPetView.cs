using UnityEngine;
using System.Collections;

/// <summary>
/// One pet offered by the pets screen at a run's start: its icon, its stock or its price, the promo
/// stamp of the free offer and a mark once it is taken. MoveIn and MoveOut slide it between
/// moveOffset and the place SetInitPos gave it. Releasing a tap on a selectable view hands it to the
/// pets screen through OnRelease.
/// </summary>
public class UIPetView : MonoBehaviour
{
	public delegate void petViewDelegate(UIPetView view);
	public petViewDelegate OnRelease;

	public UISprite icon;
	public UILabel quantity;
	public UILabel price;
	public UISprite currency;
	public UISprite promo;
	public UISprite selected;
	public TweenPosition moveTween;
	public Vector3 moveOffset = new Vector3(-400, 0, 0);

	private PetItem _pet;
	private bool _selectable = true;

	public PetItem Pet
	{
		get { return _pet; }
		set
		{
			_pet = value;
			Refresh();
		}
	}

	public bool Selected
	{
		get { return selected.enabled; }
		set
		{
			selected.enabled = value;
			Refresh();
		}
	}

	public bool IsPromo
	{
		get { return promo.enabled; }
		set
		{
			promo.enabled = value;
			Refresh();
		}
	}

	public bool IsSelectable
	{
		get { return _selectable; }
		set
		{
			_selectable = value;
			Refresh();
		}
	}

	/// <summary>
	/// A pet in stock shows how many are left, one to buy shows its price, the free one shows neither.
	/// A pet that cannot be taken now is dimmed.
	/// </summary>
	void Refresh()
	{
		if (_pet == null)
			return;
		icon.spriteName = "pet/icon_" + _pet.id;
		icon.alpha = (_selectable && _pet.Available) ? 1f : 0.5f;
		bool inStock = _pet.Quantity > 0;
		quantity.enabled = inStock && !IsPromo;
		quantity.text = "x" + _pet.Quantity;
		price.enabled = currency.enabled = !inStock && !IsPromo;
		price.text = TextFormatter.FormatNumber((int)_pet.Price);
		currency.spriteName = "icon_" + _pet.Currency.ToString();
	}

	public void SetInitPos(Vector3 pos)
	{
		moveTween.to = pos;
		moveTween.from = pos + moveOffset;
		transform.localPosition = moveTween.from;
	}

	public IEnumerator MoveIn()
	{
		moveTween.Play(true);
		yield return new WaitForSeconds(moveTween.duration);
	}

	public IEnumerator MoveOut()
	{
		moveTween.Play(false);
		yield return new WaitForSeconds(moveTween.duration);
	}

	void OnPress(bool pressed)
	{
		if (!pressed && _selectable && OnRelease != null)
			OnRelease(this);
	}
}
