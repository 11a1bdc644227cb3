/*
 * Places and animates one journal bookmark tab. A direction of 0 moves it to a top anchor turned
 * 90 degrees, and a positive direction mirrors it to the right side turned 180 degrees. Any
 * negative value keeps the left starting position. Show and Hide check the open flag, so each
 * enter or exit animation plays only once per change.
 */
using UnityEngine;

namespace Core.Objects.Scripts
{
	public class JournalTabView : MonoBehaviour
	{
		private float percentOfPosition;

		public Transform topTabPositionTransform;

		private Vector3 originalPosition;

		private Vector3 currentPosition;

		private Vector3 eularRotation;

		private int tabDirection = -1;

		public Animator anim;

		[HideInInspector]
		public bool isHidden;

		private bool open;

		private void UpdatePosition()
		{
			eularRotation = Vector3.zero;
			currentPosition = originalPosition;
			if (tabDirection == 0)
			{
				eularRotation.z = 90f;
				currentPosition = topTabPositionTransform.localPosition;
			}
			else if (tabDirection > 0)
			{
				eularRotation.z = 180f;
				// Mirrors the starting spot. For a starting x of -100 this gives 727 + 674 = 1401,
				// and y becomes the starting y negated, plus 140.
				currentPosition.x = 727f + (774f + originalPosition.x);
				currentPosition.y = (0f - currentPosition.y) + 140f;
			}
			else
			{
				currentPosition.x = originalPosition.x;
			}
			base.transform.localPosition = currentPosition;
			base.transform.localEulerAngles = eularRotation;
		}

		public void HideIfDirectionIsChanged(int _dir)
		{
			if (_dir != tabDirection)
			{
				Hide();
			}
		}

		public void Reset()
		{
			anim.Play("TabExitIdle");
			open = false;
		}

		public void Hide()
		{
			isHidden = true;
			if (open)
			{
				open = false;
				if (tabDirection == 0)
				{
					anim.Play("TabTopExit");
				}
				else
				{
					anim.Play("TabExit");
				}
			}
		}

		public void FlapIfCurrent()
		{
			if (tabDirection == 0 && open)
			{
				anim.Play("TabTopFlap");
			}
		}

		public void Show(int _direction, float _percentage = 0.5f)
		{
			isHidden = false;
			// An open tab ignores further Show calls, so a new direction is only taken after Hide
			// or Reset has cleared the flag.
			if (!open)
			{
				tabDirection = _direction;
				percentOfPosition = _percentage;
				open = true;
				UpdatePosition();
				if (tabDirection == 0)
				{
					anim.Play("TabTopEnter");
				}
				else
				{
					anim.Play("TabEnter");
				}
			}
		}

		/// <summary>
		/// The starting local position is captured once here, and the left and right placements in
		/// UpdatePosition are always derived from it rather than from a position already moved.
		/// </summary>
		private void Awake()
		{
			originalPosition = base.transform.localPosition;
		}
	}
}
