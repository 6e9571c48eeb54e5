// Stand-in for Unity's UI, events and pointer-event modules (UnityEngine.UI, UnityEngine.Events,
// UnityEngine.EventSystems): the members the game's scripts call. Nothing is drawn; the start prints them.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
	public delegate void UnityAction();

	public delegate void UnityAction<T0>(T0 arg0);

	public abstract class UnityEventBase
	{
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		readonly List<UnityAction> calls = new List<UnityAction>();

		public void AddListener(UnityAction call) => calls.Add(call);
		public void RemoveAllListeners() => calls.Clear();

		public void Invoke()
		{
			foreach (var call in calls.ToArray())
				call();
		}
	}

	[Serializable]
	public class UnityEvent<T0> : UnityEventBase
	{
		readonly List<UnityAction<T0>> calls = new List<UnityAction<T0>>();

		public void AddListener(UnityAction<T0> call) => calls.Add(call);
		public void RemoveAllListeners() => calls.Clear();

		public void Invoke(T0 arg0)
		{
			foreach (var call in calls.ToArray())
				call(arg0);
		}
	}
}

namespace UnityEngine.EventSystems
{
	public class PointerEventData
	{
	}

	public interface IPointerClickHandler
	{
		void OnPointerClick(PointerEventData eventData);
	}
}

namespace UnityEngine.UI
{
	public class Graphic : MonoBehaviour
	{
		public Color color = Color.white;
	}

	public class Image : Graphic
	{
		public Sprite sprite;
	}

	public class Text : Graphic
	{
		public string text;
	}

	public class Selectable : MonoBehaviour
	{
		public bool interactable = true;
		public Graphic targetGraphic;
	}

	public class Button : Selectable, IPointerClickHandler
	{
		public UnityEvent onClick;

		/// <summary>
		/// This stub checks interactable alone; Unity's Button and Toggle also ignore clicks other
		/// than the left button and clicks while the component or its object is inactive.
		/// </summary>
		public void OnPointerClick(PointerEventData eventData)
		{
			if (interactable)
				onClick.Invoke();
		}
	}

	public class Toggle : Selectable, IPointerClickHandler
	{
		public UnityEvent<bool> onValueChanged;
		[SerializeField] bool m_IsOn;

		/// <summary>
		/// Setting a new value fires onValueChanged.
		/// </summary>
		public bool isOn
		{
			get => m_IsOn;
			set
			{
				if (m_IsOn == value)
					return;
				m_IsOn = value;
				onValueChanged.Invoke(value);
			}
		}

		public void OnPointerClick(PointerEventData eventData)
		{
			if (interactable)
				isOn = !isOn;
		}
	}
}
