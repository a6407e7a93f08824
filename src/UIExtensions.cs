/*
 * Provides extension methods that create or find a named child object carrying a component and
 * mark it HideAndDontSave.
 */
using UnityEngine;

public static class UIExtensions {

	/// <summary>
	/// The new object is parented without keeping its world position, so it takes the parent's
	/// local space.
	/// </summary>
	public static T AddHidden<T>(this GameObject gameObject, string name) where T : MonoBehaviour {
		T component = new GameObject(name).AddComponent<T>();
		component.gameObject.hideFlags = HideFlags.HideAndDontSave;
		component.transform.SetParent(gameObject.transform, false);
		return component;
	}

	/// <summary>
	/// Looks up a child by name and returns null if it is missing or lacks the component. Hide
	/// flags are applied again on every find.
	/// </summary>
	public static T FindHidden<T>(this GameObject gameObject, string name) where T : MonoBehaviour {
		var t = gameObject.transform.Find(name);
		T component = t == null ? null : t.GetComponent<T>();

		if (component != null) {
			component.gameObject.hideFlags = HideFlags.HideAndDontSave;
		}

		return component;
	}

	/// <summary>
	/// Returns the existing child when there is one, so repeated calls with the same name reuse it.
	/// </summary>
	public static T FindOrAddHidden<T>(this GameObject gameObject, string name) where T : MonoBehaviour {
		var component = gameObject.FindHidden<T>(name);
		if (component == null) {
			component = gameObject.AddHidden<T>(name);
		}
		return component;
	}
}
