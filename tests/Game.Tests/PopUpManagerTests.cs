/*
 * Each test resets the host, then drives the PopUpManager singleton by popup name and reads the
 * top of its stack through GetCurrentPopup. Popping hides a popup's GameObject but keeps the
 * instance, so a later push of the same name shows that instance again. The back key and the
 * buttons wired on the prefabs close popups through the same stack. A yes/no popup also passes its
 * answer to the callback given to Init.
 */
using RalraLia;
using TormeRix.UI;
using UnityStandIn;
using Xunit;

namespace Game.Tests
{
	/// <summary>PopUpManager's stack with the real popup prefabs: push, pop, the back key and the wired buttons.</summary>
	public class PopUpManagerTests
	{
		[Fact]
		public void PushPutsThePopupOnTopAndPopClosesOnlyTheTop()
		{
			// The reset gives an empty stack, which the null checks on GetCurrentPopup at the end
			// depend on.
			Host.Reset();
			PopUpManager manager = PopUpManager.instance;

			PopupBase yesNo = manager.PushPopup("PopupYesNo");
			Assert.IsType<PopupYesNo>(yesNo);
			Assert.True(yesNo.gameObject.activeInHierarchy);
			PopupBase ok = manager.PushPopup("PopupOk", null);
			// The popup named PopupOk carries a PopupYesNo component, so the type check uses
			// PopupYesNo.
			Assert.IsType<PopupYesNo>(ok);
			Assert.Same(ok, manager.GetCurrentPopup());
			Assert.True(manager.OnStackPopup("PopupYesNo"));

			manager.PopPopup(false);
			// The popped popup is only deactivated, which is why the push below can return the
			// same object.
			Assert.False(ok.gameObject.activeSelf);
			Assert.False(manager.OnStackPopup("PopupOk"));
			Assert.Same(yesNo, manager.GetCurrentPopup());

			// A closed popup is kept and shown again by the next push of its name.
			Assert.Same(ok, manager.PushPopup("PopupOk"));
			Assert.Same(ok, manager.GetPopup("PopupOk"));
			Assert.True(ok.gameObject.activeSelf);

			// Two pops empty the stack, first PopupOk and then PopupYesNo, so nothing is current
			// afterwards.
			manager.PopPopup(false);
			manager.PopPopup(false);
			Assert.Null(manager.GetCurrentPopup());
		}

		[Fact]
		public void TheBackKeyAnswersNoAndClosesTheTopPopup()
		{
			Host.Reset();
			PopUpManager manager = PopUpManager.instance;
			PopupBase below = manager.PushPopup("PopupElementInfo");
			PopupYesNo yesNo = (PopupYesNo)manager.PushPopup("PopupYesNo");
			// Nullable, so an answer of false can be told apart from no answer at all.
			bool? answer = null;
			yesNo.Init("Sell this item?", result => answer = result);
			Assert.Equal("Sell this item?", yesNo.mText.text);

			// On a yes/no popup the back key calls the callback with false before closing it, and
			// the popup below becomes current.
			manager.OnBackKey();
			Assert.Equal(false, answer);
			Assert.False(yesNo.gameObject.activeSelf);
			Assert.Same(below, manager.GetCurrentPopup());

			// A plain popup closes on the back key.
			manager.OnBackKey();
			Assert.False(below.gameObject.activeSelf);
			Assert.Null(manager.GetCurrentPopup());
		}

		[Fact]
		public void TheWiredButtonsAnswerAndClose()
		{
			Host.Reset();
			PopUpManager manager = PopUpManager.instance;
			PopupYesNo yesNo = (PopupYesNo)manager.PushPopup("PopupYesNo");
			bool? answer = null;
			yesNo.Init("Clear data?", result => answer = result);
			yesNo.mYesButton.onClick.Invoke();
			Assert.Equal(true, answer);
			Assert.Null(manager.GetCurrentPopup());

			yesNo = (PopupYesNo)manager.PushPopup("PopupYesNo");
			answer = null;
			yesNo.Init("Clear data?", result => answer = result);
			yesNo.mNoButton.onClick.Invoke();
			Assert.Equal(false, answer);
			Assert.Null(manager.GetCurrentPopup());

			// A popup's close button closes it even when another popup is above it.
			PopupBase info = manager.PushPopup("PopupElementInfo");
			PopupBase ok = manager.PushPopup("PopupOk");
			// The close button is found by its child name on the lower popup, while PopupOk stays
			// on top.
			info.transform.Find("CloseButton").GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
			Assert.False(info.gameObject.activeSelf);
			Assert.Same(ok, manager.GetCurrentPopup());
		}
	}
}
