using System.Collections.Generic;
using Game.Tests.Part001;
using UnityEngine;
using Xunit;

namespace Game.Tests.Widgets
{
	/// <summary>Our own widgets (003_ui) on the widget library stand-in.</summary>
	[Collection("Engine")]
	public class OwnWidgetTests : EngineTest
	{
		static GameObject Child(GameObject parent, string name)
		{
			GameObject go = new GameObject(name);
			go.transform.parent = parent.transform;
			return go;
		}

		[Fact]
		public void MessagePanelKeepsTheLastTwentyRowsEachBelowTheOneBefore()
		{
			GameObject root = new GameObject("Messages");
			GameObject item = Child(root, "Item");
			Child(item, "Html").AddComponent<NGUIHTML>();
			Child(item, "Label").AddComponent<UILabel>();
			Child(item, "LabelVIP").AddComponent<UILabel>();
			Child(item, "Sprite").AddComponent<UISprite>();
			Child(item, "SpriteVIP").AddComponent<UISprite>();
			Child(item, "SpriteBox").AddComponent<UISprite>();
			GameObject texture = Child(item, "Texture");
			texture.AddComponent<UITexture>();
			texture.AddComponent<UIButton>();
			UIMessagePanel panel = root.AddComponent<UIMessagePanel>();
			panel.MaxMessageWidth = 40;

			List<UIMessagePanel.MessageItem> rows = new List<UIMessagePanel.MessageItem>();
			for (int i = 0; i < 21; i++)
			{
				UIMessagePanel.MessageItem row = panel.CreateMessage();
				row.SetContent("line " + i);
				rows.Add(row);
			}
			StandIn.Step();

			Assert.True(rows[0].root == null);
			for (int i = 1; i < 21; i++)
			{
				Assert.Equal("Item " + (i - 1), rows[i].root.name);
				if (i > 1) Assert.True(rows[i].root.localPosition.y < rows[i - 1].root.localPosition.y);
			}
		}

		[Fact]
		public void PreviewTextureReplacesItsModelAndTurnsItWhenDragged()
		{
			GameObject cam = new GameObject("CameraPreview");
			UIPreviewTexture preview = cam.AddComponent<UIPreviewTexture>();
			List<GameObject> loaded = new List<GameObject>();
			preview.OnLoadFinishCallback += loaded.Add;
			GameObject first = new GameObject("First");
			GameObject second = new GameObject("Second");

			preview.SetGameObject(first);
			preview.SetGameObject(second);
			cam.SendMessage("OnDrag", new Vector2(-90f, 0f));
			StandIn.Step();

			Assert.True(first == null);
			Assert.Equal(new[] { first, second }, loaded);
			Assert.True(preview.HasLoaded);
			Assert.Equal(90f, second.transform.eulerAngles.y, 2);

			preview.EnableRotate(false);
			cam.SendMessage("OnDrag", new Vector2(-90f, 0f));
			Assert.Equal(90f, second.transform.eulerAngles.y, 2);
		}

		[Fact]
		public void PreviewWindowPlaysItsQueueInOrderOneAfterTheOtherStops()
		{
			UIPreviewWindow window = new GameObject("Window").AddComponent<UIPreviewWindow>();
			List<string> played = new List<string>();
			bool playing = false;
			window.mCustomPlayAnimation = (anim, go) => { played.Add(anim + "@" + go.name); playing = true; };
			window.mCustomIsPlayAnimation = go => playing;
			window.PushAnimation("Appearance");
			window.PushAnimation("wait2");

			window.PreviewObject = new GameObject("Actor");
			StandIn.Step(3);
			Assert.Equal(new[] { "Appearance@Actor" }, played);

			playing = false;
			StandIn.Step(3);
			Assert.Equal(new[] { "Appearance@Actor", "wait2@Actor" }, played);
		}

		[Fact]
		public void AutoHideReportsATapOutsideButNotATapOnItsOwnButtons()
		{
			GameObject popup = new GameObject("Popup");
			GameObject button = Child(popup, "Button");
			GameObject elsewhere = new GameObject("Elsewhere");
			List<bool> seen = new List<bool>();
			popup.AddComponent<UIAutoHide>().OnSelectedCallback += seen.Add;

			UICamera.Click(button);
			StandIn.Step();
			Assert.Empty(seen);

			UICamera.Click(elsewhere);
			StandIn.Step();
			Assert.Equal(new[] { false }, seen);
		}

		[Fact]
		public void AutoScrollChildCentresTheNamedPageAndReportsTheStartWithItKnown()
		{
			GameObject view = new GameObject("View");
			view.AddComponent<UIPanel>().clipRange = new Vector4(0f, 0f, 300f, 200f);
			GameObject pages = Child(view, "Pages");
			Child(pages, "Mount");
			Child(pages, "Combine").transform.localPosition = new Vector3(300f, 0f, 0f);
			UIAutoScrollChild scroll = pages.AddComponent<UIAutoScrollChild>();
			List<string> started = new List<string>();
			scroll.onStarted += () => started.Add(scroll.centeredObject.name);
			int finished = 0;
			scroll.onFinished = () => finished++;

			scroll.Recenter(true, "Combine");

			Assert.Equal(new[] { "Combine" }, started);
			Assert.Equal(1, finished);
			Assert.Equal(-300f, view.transform.localPosition.x, 2);
		}

		[Fact]
		public void RollFixedDisSpringsTheListToTheNamedRowAndTellsWhichRowIsCentred()
		{
			GameObject view = new GameObject("View");
			view.AddComponent<UIPanel>().clipRange = new Vector4(0f, 0f, 100f, 100f);
			GameObject grid = Child(view, "Grid");
			Child(grid, "Row0");
			Child(grid, "Row1").transform.localPosition = new Vector3(0f, -60f, 0f);
			UIRollFixedDis roll = grid.AddComponent<UIRollFixedDis>();

			roll.Recenter(false, "Row1");
			StandIn.Step(90);

			Assert.Equal("Row1", roll.centeredObject.name);
			Assert.Equal(60f, view.transform.localPosition.y, 1);
		}

		[Fact]
		public void DragBoundCheckReportsTheTopOnceWhenTheViewComesToIt()
		{
			GameObject view = new GameObject("View");
			UIPanel panel = view.AddComponent<UIPanel>();
			panel.clipRange = new Vector4(0f, 0f, 100f, 100f);
			GameObject list = Child(view, "RankRoot");
			Child(list, "Row").AddComponent<UISprite>().transform.localScale = new Vector3(100f, 300f, 1f);
			List<UIDragBoundCheck.EReachType> seen = new List<UIDragBoundCheck.EReachType>();
			list.AddComponent<UIDragBoundCheck>().mOnReachBound += seen.Add;
			StandIn.Step(2);
			Assert.Empty(seen);

			list.transform.localPosition = new Vector3(0f, -100f, 0f);
			StandIn.Step(3);

			Assert.Equal(new[] { UIDragBoundCheck.EReachType.ERT_TOP }, seen);
		}

		[Fact]
		public void ItemListGridGivesItsItemsInChildOrderLaidOutInCells()
		{
			GameObject root = new GameObject("Seats");
			GameObject a = Child(root, "Seat0");
			GameObject b = Child(root, "Seat1");
			UIItemListGrid grid = root.AddComponent<UIItemListGrid>();
			grid.cellWidth = 50f;
			grid.Reposition();

			Assert.Equal(2, grid.GetItemCount());
			Assert.Same(b, grid.GetItem(1));
			Assert.Equal(new Vector3(50f, 0f, 0f), grid.GetItem(1).transform.localPosition);
		}

		[Fact]
		public void ChatInputReportsASubmittedLineAndClearsIt()
		{
			GameObject go = new GameObject("ChatInput");
			go.AddComponent<UIInput>();
			ChatInput chat = go.AddComponent<ChatInput>();
			List<string> sent = new List<string>();
			chat.onChatTextSubmit += sent.Add;

			UICamera.Submit(go);
			UICamera.Type(go, "hi all");
			UICamera.Submit(go);
			chat.ClearInput();

			Assert.Equal(new[] { "hi all" }, sent);
			Assert.Equal("", chat.InputWidget.text);
		}

		[Fact]
		public void SpeechEffectSweepsTheFillInStepsAndStopFillsTheSprite()
		{
			GameObject bubble = new GameObject("Bubble");
			UISprite sprite = bubble.AddComponent<UISprite>();
			UISpeechEffect effect = UISpeechEffect.Get(bubble);
			effect.Cooldown = 0.1f;
			effect.Padding = 0.5f;

			effect.Play();
			Assert.Equal(0.5f, sprite.fillAmount, 3);
			StandIn.Step(4);
			Assert.Equal(1f, sprite.fillAmount, 3);
			StandIn.Step(3);
			Assert.Equal(0.5f, sprite.fillAmount, 3);

			effect.Stop();
			StandIn.Step(6);
			Assert.Equal(1f, sprite.fillAmount, 3);
		}

		[Fact]
		public void Sprite3DShowsOnlyWithATextureAndScalesItsOwnSize()
		{
			GameObject go = new GameObject("Title");
			go.transform.localScale = new Vector3(2f, 1f, 1f);
			MeshRenderer r = go.AddComponent<MeshRenderer>();
			Sprite3D title = go.AddComponent<Sprite3D>();
			Texture2D tex = new Texture2D(4, 4);

			title.SetTexute(tex);
			title.Scale = 1.5f;
			Assert.True(r.enabled);
			Assert.Same(tex, title.MainTexture);
			Assert.Equal(new Vector3(3f, 1.5f, 1.5f), go.transform.localScale);

			title.SetTexute(null);
			Assert.False(r.enabled);
		}

		[Fact]
		public void WeaponTrailTimeMovesTowardTheDesiredTimeBySecondsPerSecond()
		{
			WeaponTrail trail = new GameObject("Blade").AddComponent<WeaponTrail>();
			trail.time = 1f;
			trail.desiredTime = 0f;
			trail.Itterate(0f);

			trail.UpdateTrail(0.5f, 0.4f);
			Assert.Equal(0.6f, trail.time, 4);
			trail.UpdateTrail(1f, 1f);
			Assert.Equal(0f, trail.time, 4);
		}

		[Fact]
		public void HtmlEventListenerReportsTheLinkOfATappedLabel()
		{
			GameObject go = new GameObject("Html");
			NGUIHTML html = go.AddComponent<NGUIHTML>();
			html.html = "see <a href=\"player:7\">Ann</a>";
			HTMLEngine.HtEngine.LinkFunctionName = "onLinkClicked";
			string link = null;
			UIHtmlEventListener.Get(go).onLickClick = (sender, l) => link = sender.name + " " + l;

			UICamera.Click(go);

			Assert.Equal("Html player:7", link);
		}
	}
}
