/*
 * Builds a scroll view in code with three panels spaced 100 units apart along one axis. It adds a
 * ScrollRect without inertia and a ScrollRect_CenterItem driven by a purely proportional PID. A
 * 130-unit drag must then settle on panel 1 with the content at -100. The theory runs the case
 * once horizontally and once vertically.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
	public class UITests : GameTest
	{
		[Theory]
		[InlineData(false)]
		[InlineData(true)]
		public void ScrollRectCenterItem_AfterADragCentersThePanelTheListStoppedOn(bool i_Vertical)
		{
			// The list runs along this axis (a vertical one downwards).
			Vector2 axis = i_Vertical ? new Vector2(0f, -1f) : new Vector2(1f, 0f);
			GameObject view = new GameObject("Scroll");
			view.AddComponent<RectTransform>().sizeDelta = new Vector2(100f, 100f);
			GameObject content = new GameObject("Content");
			RectTransform contentRect = content.AddComponent<RectTransform>();
			contentRect.sizeDelta = i_Vertical ? new Vector2(100f, 300f) : new Vector2(300f, 100f);
			content.transform.SetParent(view.transform);
			Transform panels = new GameObject("Panels").transform;
			panels.SetParent(content.transform);
			// The panels are created at the root first, then found by name and moved under
			// "Panels".
			for (int i = 0; i < 3; i++) new GameObject("Panel" + i).transform.localPosition = Vector3.zero;
			for (int i = 0; i < 3; i++)
			{
				Transform panel = GameObject.Find("Panel" + i).transform;
				panel.SetParent(panels);
				// Panel i sits 100 * i along the axis: 0, 100 and 200.
				panel.localPosition = axis * (100f * i);
			}
			ScrollRect scroll = view.AddComponent<ScrollRect>();
			scroll.content = contentRect;
			scroll.vertical = i_Vertical;
			scroll.horizontal = !i_Vertical;
			// With inertia off, only the centering component moves the content after the pointer
			// is released.
			scroll.inertia = false;
			ScrollRect_CenterItem center = view.AddComponent<ScrollRect_CenterItem>();
			// Proportional gain 0.5 with zero integral and derivative terms.
			center.m_PID = new ScrollRect_CenterItem.PID(0.5f, 0f, 0f);
			scroll.onValueChanged.AddListener(center.onValueChanged);
			// Lets the layout settle before the drag starts.
			Run(2f);

			Engine.PointerDown(view);
			Engine.Step(Frame);
			Engine.PointerDrag(view, axis * -130f);
			Engine.Step(Frame);
			Assert.Equal(-130f, Vector3.Dot(content.transform.position, axis), 3);
			Engine.PointerUp(view);
			Run(1f);

			// 130 is nearer to panel 1 at 100 than to panel 2 at 200, so the list snaps back to
			// item 1 at -100.
			Assert.Equal(1, center.GetCurrentItem());
			Assert.Equal(-100f, Vector3.Dot(content.transform.position, axis), 3);
		}
	}
}
