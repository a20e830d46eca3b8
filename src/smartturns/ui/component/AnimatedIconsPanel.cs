/*
 * Keeps a row of animator icons in which the first value icons are filled and the rest are empty.
 * Setup builds or grows the icon array, then sets the value. SetValue updates every icon at once,
 * or one after another in a coroutine when IconConsecutiveDelay is nonzero. _values remembers each
 * icon's last filled state.
 */
using System.Collections;
using UnityEngine;

namespace com.evnetec.smartturns.ui.component
{
	public class AnimatedIconsPanel : MonoBehaviour
	{
		[SerializeField] protected Animator IconPrefab;
		[SerializeField] protected bool Inverted;
		[SerializeField] protected float IconConsecutiveDelay;

		Animator[] _icons;
		bool[] _values;
		
		public void Setup(int total, int value, bool animated)
		{
			int start = 0;
			if (_icons == null) {
				_icons = new Animator[total];
				_values = new bool[total];
			} else if (_icons.Length != total) {
				start = _icons.Length;
				System.Array.Resize(ref _icons, total);
				System.Array.Resize(ref _values, total);
			} else if (_values == null || _values.Length != total) {
				start = _icons.Length;
				System.Array.Resize(ref _values, total);
			} else {
				return;
			}
			
			CreateIcons(start, total);
			SetValue(value, animated);
		}

		public void Setup(int total, int value) {
			Setup(total, value, false);
		}
		
		void CreateIcons(int start, int count)
		{
			for (var i = start; i < count; ++i) {
				var icon = Instantiate(IconPrefab);
				var tf = icon.transform;
				tf.SetParent(transform);
				tf.localScale = Vector3.one;
				if (Inverted) {
					tf.SetAsFirstSibling();
				}
				_icons[i] = icon;
				SetupIcon(icon, i);
			}
		}

		protected virtual void SetupIcon(Animator icon, int index) { }

		public virtual void SetValue(int value, bool animated)
		{
			if (IconConsecutiveDelay == 0) {
				for (var i = 0; i < _icons.Length; ++i) {
					SetIcon(i < value, i, animated);
				}
			} else {
				StartCoroutine(SetIcons(value));
			}
		}

		public void SetValue(int value)
		{
			SetValue(value, false); 
		}

		IEnumerator SetIcons(int value)
		{
			for (var i = 0; i < _icons.Length; ++i) {
				yield return new WaitForSeconds(IconConsecutiveDelay);
				SetIcon(i < value, i, true);
			}
		}

		void SetIcon(bool filled, int i, bool animated)
		{
			var icon = _icons[i];
			// The animated flag is set only when the filled state actually flips, so repeating a
			// value doesn't replay the animation.
			icon.SetBool("animated", animated && _values[i] != filled);
			icon.SetBool("filled", filled);
			_values[i] = filled;
		}
	}
}
