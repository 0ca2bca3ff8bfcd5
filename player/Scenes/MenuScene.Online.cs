/*
 * Builds the menu's online interface in code: a Communication object, a PopupState with thirteen
 * tab objects, a prize page, a leaderboard and a message list. AddOnline runs these steps in a
 * fixed order because later steps take references from earlier ones. The prize page's claim button
 * and the leaderboard's and messages' buttons all target the one PopupState, and a single
 * PrizeState is shared by the popup, the menu state and the leaderboard. It reads menuState,
 * resultsPages, resultsSlider, infoPages and panelManager, which must already be set, and expects
 * the main menu panel to hold MainMenuState/MessageButton.
 */
using UnityEngine;

namespace Player
{
	/// <summary>
	/// The Menu scene's online part: the Communication object, the pop-ups with their thirteen tabs, the leaderboard
	/// (its state on the results panel, its list, rows and buttons on the leaderboard page), the prize page, the
	/// message list with its manager, the counter on the message button and the bumper that watches the main menu.
	/// </summary>
	public static partial class MenuScene
	{
		static partial void AddOnline()
		{
			Kit.Add<Communication>("Communication");
			PopupState popup = Popups(menuState.transform);
			// Prize needs the popup for its claim button, but the popup only gets the prize after
			// it exists, so the two links are made here and not in either builder.
			PrizeState prize = Prize(resultsPages[3].transform, popup);
			popup.prizeState = prize;
			menuState.prizeState = prize;
			Leaderboard(popup, prize);
			Messages(popup);
		}

		/// <summary>PopupState with its tabs in the order of its tab indices, all under one parent.</summary>
		private static PopupState Popups(Transform root)
		{
			PopupState popup = Kit.Add<PopupState>("PopupState", root);
			popup.quadPrefab = menuState.quadPrefab;
			// Every tab becomes a child of this one object, which sits -950 on z from PopupState
			// and is handed over as popupsParent.
			Transform parent = Kit.Obj("Popups", popup.transform, 0f, 0f, -950f).transform;
			popup.popupsParent = parent.gameObject;
			// Sized for indices 0 to 12, and each Tab call fills the slot it is given. A tab's
			// index is therefore its place in popup.tabs; a skipped index stays null, and a
			// repeated one overwrites that slot.
			GameObject[] tabs = new GameObject[13];

			GameObject registerTab = Tab(tabs, 0, "RegisterTab", parent, "Register");
			RegisterState register = registerTab.AddComponent<RegisterState>();
			register.popupState = popup;
			// The three fields step down 60 apiece (90, 30, -30), and the terms block follows at
			// -90.
			register.nickText = Field("NickText", registerTab.transform, "Nick:", 90f);
			register.mailText = Field("MailText", registerTab.transform, "E-mail:", 30f);
			register.passwordText = Field("PasswordText", registerTab.transform, "Password:", -30f);
			TermsOfUse terms = Kit.Add<TermsOfUse>("TermsOfUse", registerTab.transform);
			terms.transform.localPosition = new Vector3(0f, -90f, 0f);
			register.youAccept = Kit.Text("YouAccept", terms.transform, "By registering you accept the");
			// One SpriteText is stored in both RegisterState.termsOfUse and TermsOfUse.text.
			register.termsOfUse = terms.text = Kit.Text("TermsOfUseText", terms.transform, "terms of use");
			// This button calls ShowTermsOfUse on the TermsOfUse object, not on RegisterState.
			register.termsOfUseButton = Kit.Button("TermsOfUseButton", terms.transform, terms, "ShowTermsOfUse").At(0f, 0f, 240f, 40f);
			Kit.Button("ConfirmButton", registerTab.transform, register, "Register").At(-120f, -160f, 200f, 80f);
			Kit.Button("CancelButton", registerTab.transform, register, "Cancel").At(120f, -160f, 200f, 80f);

			// Tabs with nothing to configure carry only their title; this one also gets a
			// RegisteringState that points back at the popup.
			Tab(tabs, 1, "RegisteringTab", parent, "Registering...").AddComponent<RegisteringState>().popupState = popup;
			// Tabs whose FailedState the popup uses are kept twice: in their tabs slot and in a
			// named PopupState field.
			popup.failedState = Failed(tabs, 2, "RegisteringFailedTab", parent, "Registration failed", "");
			Tab(tabs, 3, "RegisteringSuccessTab", parent, "You are registered!");
			Tab(tabs, 4, "SendingScoreTab", parent, "Sending your score...");
			popup.sendScoreFailedState = Failed(tabs, 5, "SendingScoreFailedTab", parent, "Sending failed", "Your score could not be sent. Try again later.");
			Tab(tabs, 6, "SendingScoreSuccessTab", parent, "Your score has been sent!");
			popup.offlineState = Failed(tabs, 7, "OfflineTab", parent, "Offline", "No connection to the server. Check your connection and try again.");
			popup.zeroPointsState = Failed(tabs, 8, "ZeroPointsTab", parent, "No points", "You have no points yet. Win a level first!");
			Tab(tabs, 9, "GettingMessagesTab", parent, "Getting messages...");
			// The code text stays at the tab's origin, the description 60 below it, and OK hides
			// the popup.
			GameObject prizeTab = Tab(tabs, 10, "ShowPrizeTab", parent, "Your prize code");
			popup.codeText = Kit.Text("CodeText", prizeTab.transform);
			popup.descriptionText = Kit.Text("DescriptionText", prizeTab.transform);
			popup.descriptionText.transform.localPosition = new Vector3(0f, -60f, 0f);
			Kit.Button("OKButton", prizeTab.transform, popup, "HidePopup").At(0f, -160f, 200f, 80f);
			popup.mailFailedState = Failed(tabs, 11, "MailFailedTab", parent, "Mail failed", "The mail could not be sent.");
			Tab(tabs, 12, "GettingPrizeTab", parent, "Getting your prize...");
			popup.tabs = tabs;
			return popup;
		}

		private static GameObject Tab(GameObject[] tabs, int index, string name, Transform parent, string title)
		{
			// The title goes 160 above the tab's origin. The tab is stored in its slot before it
			// is returned, so callers only add their own parts.
			GameObject tab = Kit.Obj(name, parent);
			Kit.Text("Title", tab.transform, title).transform.localPosition = new Vector3(0f, 160f, 0f);
			tabs[index] = tab;
			return tab;
		}

		/// <summary>A notice tab: its error text and the OK button that ends it.</summary>
		private static FailedState Failed(GameObject[] tabs, int index, string name, Transform parent, string title, string error)
		{
			// Built on Tab, so a notice tab also gets its title and slot. Its OK button calls OK
			// on its own FailedState, not on the popup.
			GameObject tab = Tab(tabs, index, name, parent, title);
			FailedState failed = tab.AddComponent<FailedState>();
			failed.errorText = Kit.Text("ErrorText", tab.transform, error);
			Kit.Button("OKButton", tab.transform, failed, "OK").At(0f, -160f, 200f, 80f);
			return failed;
		}

		private static UITextField Field(string name, Transform parent, string label, float y)
		{
			// Label and box share the row's y: the label at x -400, the box at x 100, 500 by 50.
			Kit.Text(name + "Label", parent, label).transform.localPosition = new Vector3(-400f, y, 0f);
			UITextField field = Kit.Control<UITextField>(name, parent);
			field.transform.localPosition = new Vector3(100f, y, 0f);
			field.SetSize(500f, 50f);
			return field;
		}

		/// <summary>The prize page: the prize's name, description and code usage, and the claim button.</summary>
		private static PrizeState Prize(Transform page, PopupState popup)
		{
			// The three texts stack at x -400, 70 apart: name at 150, description at 80, usage at
			// 10.
			PrizeState prize = Kit.Add<PrizeState>("PrizeState", page);
			prize.nameText = Kit.Text("PrizeName", page);
			prize.nameText.transform.localPosition = new Vector3(-400f, 150f, 0f);
			prize.descriptionText = Kit.Text("PrizeDescription", page);
			prize.descriptionText.transform.localPosition = new Vector3(-400f, 80f, 0f);
			prize.usageText = Kit.Text("PrizeUsage", page);
			prize.usageText.transform.localPosition = new Vector3(-400f, 10f, 0f);
			// The claim goes to the popup's OnClaimPrize, which is why Prize takes the popup.
			Kit.Button("ClaimButton", page, popup, "OnClaimPrize").At(0f, -150f, 240f, 80f);
			return prize;
		}

		/// <summary>
		/// LeaderboardState sits on the results panel, so GameObject.Find sees it whichever results page shows; its
		/// list, loading and error objects, score frame and buttons are on the leaderboard page.
		/// </summary>
		private static void Leaderboard(PopupState popup, PrizeState prize)
		{
			Transform page = resultsPages[0].transform;
			// The state object hangs on the results slider's parent, while everything it shows is
			// placed on resultsPages[0].
			LeaderboardState leaderboard = Kit.Add<LeaderboardState>("LeaderboardState", resultsSlider.transform.parent);
			leaderboard.prizeState = prize;
			leaderboard.list = Kit.Add<UIScrollList>("LeaderboardList", page);
			leaderboard.list.transform.localPosition = new Vector3(0f, 40f, 0f);
			leaderboard.list.viewableArea = new Vector2(900f, 400f);
			leaderboard.list.itemSpacing = 4f;
			leaderboard.loading = Kit.Obj("Loading", page);
			Kit.Text("LoadingText", leaderboard.loading.transform, "Loading...");
			// Loading and connection error both start inactive.
			leaderboard.loading.SetActive(false);
			leaderboard.connectionError = Kit.Obj("ConnectionError", page);
			Kit.Text("ConnectionErrorText", leaderboard.connectionError.transform, "No connection to the server.");
			leaderboard.connectionError.SetActive(false);
			// The row builder below fills the leaderboard row prefab; threeDots is a second list
			// item holding only "...".
			leaderboard.leaderboardBar = Kit.Prefab("LeaderboardBar", LeaderboardBar);
			leaderboard.threeDots = Kit.Prefab("ThreeDots", o =>
			{
				o.AddComponent<UIListItemContainer>();
				Kit.Text("Dots", o.transform, "...");
			});
			leaderboard.yourScoreFrame = Kit.Button("YourScoreFrame", page);
			leaderboard.yourScoreFrame.transform.localPosition = new Vector3(-250f, -250f, 0f);
			leaderboard.yourScoreFrame.SetSize(400f, 90f);
			leaderboard.yourScoreText = Kit.Text("YourScoreText", leaderboard.yourScoreFrame.transform);
			// Only the send button is kept, as its GameObject; the register button is wired to the
			// popup but not stored.
			leaderboard.sendScoreButton = Kit.Button("SendScoreButton", page, popup, "OnSendScore").At(150f, -250f, 200f, 80f).gameObject;
			Kit.Button("RegisterButton", page, popup, "ShowRegisterPopup").At(400f, -250f, 200f, 80f);
		}

		/// <summary>A leaderboard row: its label (coloured by BarColorizer unless highlighted), sticker and texts.</summary>
		private static void LeaderboardBar(GameObject o)
		{
			// Every list row prefab here, like the three-dots one, carries a UIListItemContainer.
			o.AddComponent<UIListItemContainer>();
			LeaderboardBar bar = o.AddComponent<LeaderboardBar>();
			bar.label = Kit.Button("Label", o.transform);
			bar.label.SetSize(860f, 50f);
			bar.label.gameObject.AddComponent<BarColorizer>();
			bar.whiteSticker = Kit.Button("WhiteSticker", o.transform);
			bar.whiteSticker.SetSize(50f, 50f);
			// The sticker sits at the row's left end (-400 on an 860-wide label); the player name
			// starts 40 to its right.
			bar.whiteSticker.transform.localPosition = new Vector3(-400f, 0f, 0f);
			bar.playerText = Kit.Text("PlayerText", o.transform);
			bar.playerText.transform.localPosition = new Vector3(-360f, 15f, 0f);
			bar.scoreText = Kit.Text("ScoreText", o.transform);
			bar.scoreText.transform.localPosition = new Vector3(200f, 15f, 0f);
		}

		/// <summary>
		/// The message list on the messages page and its manager; the message button also fetches the messages with
		/// the pop-up, and the bumper bumps the counter each time the main menu panel comes back.
		/// </summary>
		private static void Messages(PopupState popup)
		{
			MessagesManager manager = Kit.Add<MessagesManager>("MessagesManager", menuState.transform);
			manager.list = Kit.Add<UIScrollList>("MessagesList", infoPages[2].transform);
			manager.list.viewableArea = new Vector2(900f, 460f);
			manager.list.itemSpacing = 6f;
			manager.messageBar = Kit.Prefab("MessageBar", MessageBar);
			// Both lookups go by path. If the panel or button is missing, Find returns null and
			// the GetComponent call throws, so that hierarchy must already be built.
			Transform mainMenu = panelManager.transform.Find("MainMenuPanel");
			UIButton messageButton = mainMenu.Find("MainMenuState/MessageButton").GetComponent<UIButton>();
			// The counter sits 40 right and 40 up from the button's centre and starts hidden.
			manager.counter = Kit.Obj("MessagesCounter", messageButton.transform, 40f, 40f);
			manager.counterText = Kit.Text("CounterText", manager.counter.transform, "0");
			manager.counter.SetActive(false);
			// Only TAP events trigger a message fetch through the popup; other pointer events are
			// ignored. This delegate is added alongside whatever the button already does.
			messageButton.AddInputDelegate(delegate (ref POINTER_INFO ptr)
			{
				if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
					popup.OnGetMessages();
			});
			// The bumper's menuState field gets the main menu panel's GameObject, not the
			// MenuState component.
			Kit.Add<MessagesCounterBumper>("MessagesCounterBumper", menuState.transform).menuState = mainMenu.gameObject;
		}

		/// <summary>A message row: closed and opened envelopes, the sticker that opens it, its text and date.</summary>
		private static void MessageBar(GameObject o)
		{
			o.AddComponent<UIListItemContainer>();
			MessageBar bar = o.AddComponent<MessageBar>();
			bar.msgWhiteSticker = Kit.Button("MsgWhiteSticker", o.transform);
			bar.msgWhiteSticker.SetSize(860f, 80f);
			bar.msgClosedSprite = Kit.Button("MsgClosedSprite", o.transform);
			bar.msgOpenedSprite = Kit.Button("MsgOpenedSprite", o.transform);
			// Both envelopes get the same size and the same spot, -390 from the row's centre, so
			// they overlap exactly.
			foreach (UIButton envelope in new[] { bar.msgClosedSprite, bar.msgOpenedSprite })
			{
				envelope.SetSize(60f, 50f);
				envelope.transform.localPosition = new Vector3(-390f, 0f, 0f);
			}
			bar.msgHeaderText = Kit.Text("MsgHeaderText", o.transform);
			bar.msgHeaderText.transform.localPosition = new Vector3(-340f, 35f, 0f);
			// The date sits 45 below the header, at a smaller character size of 20.
			bar.msgDateText = Kit.Text("MsgDateText", o.transform);
			bar.msgDateText.characterSize = 20f;
			bar.msgDateText.transform.localPosition = new Vector3(-340f, -10f, 0f);
		}
	}
}
