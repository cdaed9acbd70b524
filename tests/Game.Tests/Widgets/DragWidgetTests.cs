using System.Collections.Generic;
using Game.Tests.Part001;
using ly.ui;
using UnityEngine;
using Xunit;

namespace Game.Tests.Widgets
{
	/// <summary>Our buttons and drag items, touched through the widget library's event entry points (UICamera).</summary>
	[Collection("Engine")]
	public class DragWidgetTests : EngineTest
	{
		[Fact]
		public void MyButtonTapRunsTheLibraryClickBeforeItsOwnCallbacks()
		{
			GameObject go = new GameObject("Button");
			UIMyButton button = go.AddComponent<UIMyButton>();
			List<string> seen = new List<string>();
			button.mOnClickBtn += () => seen.Add("library");
			button.OnPressCallBack = (b, pressed) => seen.Add("press " + pressed);
			button.OnClickCallBack = b => seen.Add(b == button ? "own" : "other");

			UICamera.Click(go);

			Assert.Equal(new[] { "press True", "press False", "library", "own" }, seen);
		}

		[Fact]
		public void MyDragObjectKeepsTheDragOnTheAxisOfItsFirstMoveAndReportsTheDrop()
		{
			GameObject go = new GameObject("Item");
			UIMyDragObject drag = go.AddComponent<UIMyDragObject>();
			List<Vector2> moves = new List<Vector2>();
			drag.OnDragCallBack = (c, d) => moves.Add(d);
			UIMyDragObject dropped = null;
			drag.OnDropCallback = (c, other) => dropped = other;
			GameObject otherGo = new GameObject("Other");
			UIMyDragObject other = otherGo.AddComponent<UIMyDragObject>();

			UICamera.Press(go, true);
			go.SendMessage("OnDrag", new Vector2(0f, 6f));
			go.SendMessage("OnDrag", new Vector2(9f, 2f));
			go.SendMessage("OnDrop", otherGo);
			UICamera.Press(go, false);

			Assert.Equal(new[] { new Vector2(0f, 6f), new Vector2(0f, 2f) }, moves);
			Assert.True(drag.HasDraged);
			Assert.Same(other, dropped);
		}

		[Fact]
		public void DragAndSwapObjectsTradePlacesWhenOneIsDroppedOnTheOther()
		{
			GameObject rowA = new GameObject("RowA");
			GameObject rowB = new GameObject("RowB");
			GameObject a = new GameObject("A");
			a.transform.parent = rowA.transform;
			a.transform.localPosition = new Vector3(10f, 0f, 0f);
			GameObject b = new GameObject("B");
			b.transform.parent = rowB.transform;
			b.transform.localPosition = new Vector3(0f, -80f, 0f);
			a.AddComponent<UIMyDragAndSwapObject>();
			b.AddComponent<UIMyDragAndSwapObject>();

			UICamera.Press(a, true);
			a.SendMessage("OnDrag", new Vector2(5f, 5f));
			b.SendMessage("OnDrop", a);
			UICamera.Press(a, false);
			StandIn.Step(60);

			Assert.Same(rowB.transform, a.transform.parent);
			Assert.Same(rowA.transform, b.transform.parent);
			Assert.Equal(new Vector3(0f, -80f, 0f), a.transform.localPosition);
			Assert.Equal(new Vector3(10f, 0f, 0f), b.transform.localPosition);
		}

		[Fact]
		public void ScrollPanelTurnsAPageForALongDragOnlyAndReportsEachChangeOnce()
		{
			GameObject view = new GameObject("View");
			view.AddComponent<UIPanel>().clipRange = new Vector4(0f, 0f, 400f, 300f);
			GameObject table = new GameObject("Table");
			table.transform.parent = view.transform;
			UIMyScrollPanel pages = table.AddComponent<UIMyScrollPanel>();
			pages.PageNum = 2;
			List<ushort> changes = new List<ushort>();
			pages.OnPageChangeCallBack += p => changes.Add(p);
			GameObject item = new GameObject("Item");
			item.transform.parent = table.transform;
			item.AddComponent<UIMyDragObject>().Target = table.transform;

			Drag(item, -20f);
			Assert.Equal(0, pages.Page);
			Drag(item, -120f);
			StandIn.Step(60);
			Assert.Equal(1, pages.Page);
			Assert.Equal(-400f, table.transform.localPosition.x, 2);
			Drag(item, -120f);
			pages.ScrollToPage(1);
			Assert.Equal(new ushort[] { 1 }, changes);
		}

		static void Drag(GameObject go, float dx)
		{
			UICamera.Press(go, true);
			go.SendMessage("OnDrag", new Vector2(dx, 0f));
			UICamera.Press(go, false);
		}
	}
}
