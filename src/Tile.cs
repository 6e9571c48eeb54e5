/*
 * View for one tile. Init shows the entity's overlay and suit sprites and connects the toggle to a
 * callback. The other methods set the selected, inactive or hint color on the toggle graphic, or
 * raise onRemove.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using System.Collections.Generic;

public class Tile : MonoBehaviour
{
	[SerializeField] Image overlay;
	[SerializeField] Image suit;
	[SerializeField] Toggle toggle;
	[SerializeField] Color selected;
	[SerializeField] Color inactive;
	[SerializeField] Color hint;

	[SerializeField] List<Sprite> overlays;
	[SerializeField] List<Sprite> suits;

	public UnityEvent onRemove;

	public TileEntity entity;
	
	public void Init(TileEntity _entity, UnityAction<bool> _action)
	{
		entity = _entity;
		// entity.overlay and entity.suit index the sprite lists, so each must be within its list's
		// range.
		overlay.sprite = overlays[entity.overlay];
		suit.sprite = suits[entity.suit];

		toggle.targetGraphic.color = Color.white;
		// Listeners are cleared before isOn is reset, so a reused tile keeps no old callback and
		// the new one does not fire during setup.
		toggle.onValueChanged.RemoveAllListeners();
		toggle.isOn = false;
		toggle.onValueChanged.AddListener(_action);
	}

	public void SetSelected(bool isSelected)
	{
		toggle.isOn = isSelected;
		toggle.targetGraphic.color = isSelected ? selected : Color.white;
	}

	public void SetInteractable(bool isInteractable)
	{
		toggle.interactable = isInteractable;
		toggle.targetGraphic.color = isInteractable ? Color.white : inactive;
	}

	public void Remove()
	{
		onRemove.Invoke();
	}

	public override string ToString()
	{
		return string.Format("[Tile] " + entity);
	}

	public System.Collections.IEnumerator ShowHint()
	{
		// After 0.3 seconds the color goes back to what it was when the hint began.
		Color defaultColor = toggle.targetGraphic.color;
		toggle.targetGraphic.color = hint;
		yield return new WaitForSeconds(0.3f);
		toggle.targetGraphic.color = defaultColor;
	}
}
