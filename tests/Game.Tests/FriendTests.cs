/*
 * Tests the friend screen of the returning user, checking each action both in PRFriendView's
 * groups and in the "friends", "requests" and "invites" lists the server keeps for both users.
 * Open navigates from home. OpenAs logs in as another user while carrying over the current friend
 * lists, because Start resets the server users. Group reads the view's list fields by reflection,
 * and TapRow taps a button on a table row. Search drives the search view for the three search
 * tests.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using GameServer;
using Newtonsoft.Json.Linq;
using Player;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

// Friends, from the menu: the list and its sort, accepting, rejecting, deleting and cancelling,
// a friend's profile, and search and invite; each action seen on both users.
[Collection("Game")]
public class FriendTests
{
	/// <summary>
	/// Me is the returning user; the others are the users its lists refer to, named as the tests
	/// use them.
	/// </summary>
	const string Me = Server.ReturningUserId, Requester = "u100004", Friend = "u100002", Invited = "u100005", Stranger = "u100006";
	/// <summary>
	/// A request shows up twice: in the receiver's "requests" and in the sender's "invites".
	/// </summary>
	static readonly string[] Lists = { "friends", "requests", "invites" };

	readonly GameFixture _game;
	PlayerHost _host;

	public FriendTests(GameFixture game)
	{
		_game = game;
	}

	// Home → menu → friends, as the user taps it.
	PRFriendView Open(string userid = Me)
	{
		// Reuses a host a test has already started, so server edits made after login take effect
		// when the list is fetched below.
		if (_host == null) _host = _game.Home(userid);
		Assert.Equal("", GameFixture.Tap(_host, Object.FindObjectOfType<PRMainBackLayout>(), "btnBottomTouch", 5));
		_host.Execute("wait 2");
		Assert.Equal("", GameFixture.Tap(_host, Object.FindObjectOfType<PRMenuView>(), "btnMenuTouch", 2));
		_host.Execute("wait 3");
		return Object.FindObjectOfType<PRFriendView>();
	}

	// Logs in as another user on a new process, keeping the friend graph the server holds now.
	PRFriendView OpenAs(string userid)
	{
		// Deep copies are taken before Home, because Start resets every user's lists.
		Dictionary<string, JObject> graph = new[] { Me, Requester, Friend, Invited, Stranger }.ToDictionary(id => id,
			id => new JObject(Lists.Select(list => new JProperty(list, _game.Server.User(id)[list].DeepClone()))));
		_host = _game.Home(userid);
		// Written back after login but before Open, so the friendlist request already sees the
		// carried-over graph.
		foreach (KeyValuePair<string, JObject> user in graph)
			foreach (string list in Lists) _game.Server.User(user.Key)[list] = user.Value[list];
		return Open(userid);
	}

	static List<PRFriend> Group(PRFriendView view, string field)
	{
		// Both flags are set because some groups, such as arrFriendInvite, are public fields.
		return (List<PRFriend>)typeof(PRFriendView).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(view);
	}

	static string[] Nicks(PRFriendView view, string field = "arrFriendTotal")
	{
		return Group(view, field).Select(friend => friend.UserName).ToArray();
	}

	// Taps a button of the row the table makes for index i when it comes into view; the T it opens.
	T TapRow<T>(PRFriendView view, int i, string method, object arg = null) where T : Object
	{
		Assert.Equal("", GameFixture.Tap(_host, view.GetCell(i).GetComponent<PRFriendCell>(), method, arg));
		_host.Execute("wait 1");
		return Object.FindObjectOfType<T>();
	}

	bool Has(string userid, string list, string other)
	{
		// Checks the server's list for the id, independent of what the client shows.
		return _game.Server.User(userid)[list].Any(id => (string)id == other);
	}

	void Ok(dPopupDialog dialog)
	{
		Assert.Equal("", _host.Execute("click \"" + GameFixture.PathOf(dialog.btnOk.gameObject) + "\""));
		_host.Execute("wait 1");
	}

	[Fact]
	public void ListShowsTheRequestsFriendsAndInvitesOfTheServer()
	{
		PRFriendView view = Open();

		Assert.Contains("friendlist", _game.Endpoints());
		// The total list holds requests first, then friends, then invites.
		Assert.Equal(new[] { "あいり", "ゆめ", "さくら", "のぞみ" }, Nicks(view));
		Assert.Equal(new[] { PRFriend.FTYPE.REQUEST, PRFriend.FTYPE.FRIEND, PRFriend.FTYPE.FRIEND, PRFriend.FTYPE.INVITE },
			Group(view, "arrFriendTotal").Select(friend => friend.FType));
		PRFriend yume = Group(view, "arrFriendCurrent")[0];
		Assert.Equal(12, yume.Rank);
		Assert.Equal("2_1_2", yume.Main_card.UID);
		Assert.Equal((long)_game.Server.User(Friend)["lastPlayTS"], yume.LastPlayTS);

		PRFriendCell first = view._tblView.GetComponentsInChildren<PRFriendCell>()[0];
		Assert.Equal("あいり", first.transform.FindChild("txtNick").GetComponent<Text>().text);
		Assert.EndsWith("日前ログイン", first.transform.FindChild("txtLast").GetComponent<Text>().text);
		Assert.True(first.transform.FindChild("viewRequest").gameObject.activeSelf);
		// Two friends out of a maximum of 14.
		Assert.Equal("2", GameFixture.Digits(view.numFCount));
		Assert.Equal("14", GameFixture.Digits(view.numFMaxCount));
	}

	[Fact]
	public void SortOrdersEachGroupByLoginTimeThenUpward()
	{
		_host = _game.Home(Me);
		// Sets さくら's last login 100 above ゆめ's; after the fetch, ゆめ still comes first in the
		// friends group.
		_game.Server.User("u100003")["lastPlayTS"] = (long)_game.Server.User(Friend)["lastPlayTS"] + 100;
		PRFriendView view = Open();
		Assert.Equal(new[] { "ゆめ", "さくら" }, Nicks(view, "arrFriendCurrent"));

		// Sorting by rank reorders only the friends group; the request stays first and the invite
		// last.
		GameFixture.Tap(_host, view, "btnRankTouch");
		Assert.Equal(new[] { "あいり", "さくら", "ゆめ", "のぞみ" }, Nicks(view));
		// Sort button 1 flips the order, and ゆめ comes back ahead of さくら.
		GameFixture.Tap(_host, Object.FindObjectOfType<PRMainBackLayout>(), "btnSort", 1);
		Assert.Equal(new[] { "あいり", "ゆめ", "さくら", "のぞみ" }, Nicks(view));
	}

	[Fact]
	public void AcceptMakesBothUsersFriends()
	{
		PRFriendView view = Open();
		// "true" accepts the request on row 0, あいり.
		PRDefaultDialog dialog = TapRow<PRDefaultDialog>(view, 0, "btnRequestTouch", "true");

		Assert.Equal(Requester, (string)_game.Requests("accept")[0]["friendid"]);
		Assert.Equal("友達が追加されました。", dialog._txtDesc.text);
		// あいり moves into the friends group, which raises the count to 3.
		Assert.Equal(new[] { "ゆめ", "さくら", "あいり", "のぞみ" }, Nicks(view));
		Assert.Equal("3", GameFixture.Digits(view.numFCount));
		Assert.True(Has(Me, "friends", Requester) && Has(Requester, "friends", Me));
		Assert.False(Has(Me, "requests", Requester) || Has(Requester, "invites", Me));

		// From the requester's side, Me's nick ミカ is now a friend.
		Assert.Contains("ミカ", Nicks(OpenAs(Requester), "arrFriendCurrent"));
	}

	[Fact]
	public void AcceptIsRefusedWhenTheFriendListIsFull()
	{
		_host = _game.Home(Me);
		// Fourteen more ids on top of the two existing friends give 16 entries, past the 14
		// maximum.
		foreach (string other in new[] { "u100003", "u100005", "u100006" }.Concat(Enumerable.Range(1, 11).Select(i => "gone" + i)))
			((JArray)_game.Server.User(Me)["friends"]).Add(other);
		PRFriendView view = Open();
		// The server refuses, so the request stays on both the client and the server.
		Assert.Equal("CONNECT_FAIL|3", TapRow<PRDefaultDialog>(view, 0, "btnRequestTouch", "true").Type);
		Assert.Equal(new[] { "あいり" }, Nicks(view, "arrFriendRequest"));
		Assert.True(Has(Me, "requests", Requester));
	}

	[Fact]
	public void RejectDropsTheRequestOnBothUsers()
	{
		PRFriendView view = Open();
		// "false" rejects the request on row 0.
		TapRow<PRDefaultDialog>(view, 0, "btnRequestTouch", "false");

		Assert.Empty(Group(view, "arrFriendRequest"));
		Assert.False(Has(Me, "requests", Requester) || Has(Requester, "invites", Me) || Has(Me, "friends", Requester));
	}

	[Fact]
	public void DeleteEndsTheFriendshipOnBothUsers()
	{
		PRFriendView view = Open();
		// Row 1 is ゆめ, the first friend; the dialog shows that friend before OK confirms.
		PRFriendDeleteDialog dialog = TapRow<PRFriendDeleteDialog>(view, 1, "btnDeleteTouch");
		Assert.Equal("ゆめ", dialog.viewFriend.transform.FindChild("txtNick").GetComponent<Text>().text);
		Ok(dialog);

		Assert.Equal(Friend, (string)_game.Requests("remove")[0]["friendid"]);
		Assert.Equal(new[] { "さくら" }, Nicks(view, "arrFriendCurrent"));
		Assert.False(Has(Me, "friends", Friend) || Has(Friend, "friends", Me));
	}

	[Fact]
	public void CancelWithdrawsTheInviteOnBothUsers()
	{
		PRFriendView view = Open();
		// Row 3 is the invite to のぞみ; OK confirms withdrawing it.
		PRDefaultDialog dialog = TapRow<PRDefaultDialog>(view, 3, "btnCancelTouch");
		Assert.Equal("FriendCancel", dialog.Type);
		Ok(dialog);

		Assert.Empty(view.arrFriendInvite);
		Assert.False(Has(Me, "invites", Invited) || Has(Invited, "requests", Me));
	}

	[Fact]
	public void ProfileShowsTheFriendReadOnly()
	{
		PRFriendView view = Open();
		// Row 2 is さくら; onClick opens the profile.
		PRProfileDialog dialog = TapRow<PRProfileDialog>(view, 2, "onClick");
		Assert.Equal("さくら", dialog.txtNick.text);
		Assert.Equal("毎日ログイン中", dialog.editComment.text);
		// The comment field shows the friend's text but cannot be edited.
		Assert.False(dialog.editComment.interactable);
		Assert.EndsWith("日前ログイン", dialog.txtLastPlay.text);
		Assert.Equal("1", GameFixture.Digits(dialog.numNCount));
		Assert.NotNull(dialog.viewCard.GetComponentInChildren<PRCardImage>());
	}

	// Search from the list, type the tag, search; the result card shows.
	PRFriendSearchView Search(string tag)
	{
		PRFriendView view = Open();
		GameFixture.Tap(_host, view, "btnSearchTouch");
		_host.Execute("wait 2");
		PRFriendSearchView search = Object.FindObjectOfType<PRFriendSearchView>();
		// The search view keeps the list view as its parent, which receives any new invite.
		Assert.Same(view, search.parent);
		// The player's type command enters the tag into the input field.
		_host.Execute("type \"" + GameFixture.PathOf(search.editId.gameObject) + "\" " + tag);
		GameFixture.Tap(_host, search, "btnSearchTouch");
		_host.Execute("wait 1");
		return search;
	}

	[Fact]
	public void SearchFindsByTagAndTheInviteIsARequestToTheOther()
	{
		PRFriendSearchView search = Search("ひかる#100006");
		Assert.Equal("ひかる#100006", (string)_game.Requests("findfriend")[0]["friendtag"]);
		Assert.True(search.viewFriend.activeSelf);
		Assert.Equal("ひかる", search.txtNick.text);
		Assert.Equal("15", search.txtRank.text);

		// Button 1 sends the invite.
		GameFixture.Tap(_host, search, "btnTouch", 1);
		_host.Execute("wait 2");
		Assert.Equal(Stranger, (string)_game.Requests("invite")[0]["friendid"]);
		Assert.True(Has(Me, "invites", Stranger) && Has(Stranger, "requests", Me));
		// The new invite appears ahead of the existing one.
		Assert.Equal(new[] { "ひかる", "のぞみ" }, search.parent.arrFriendInvite.Select(friend => friend.UserName));
		// Unity's == reports a destroyed object as null: the search view closes after inviting.
		Assert.True(search == null);

		PRFriendView other = OpenAs(Stranger);
		// The stranger now sees ミカ among its requests.
		Assert.Equal(new[] { "ミカ" }, Nicks(other, "arrFriendRequest"));
	}

	[Fact]
	public void ASecondInviteIsRefused()
	{
		// 100005 is already invited, so a second invite must fail.
		PRFriendSearchView search = Search("100005");
		GameFixture.Tap(_host, search, "btnTouch", 1);
		_host.Execute("wait 1");

		// The server refuses, and neither side gains a duplicate.
		Assert.Equal("CONNECT_FAIL|5", Object.FindObjectOfType<PRDefaultDialog>().Type);
		Assert.Single(search.parent.arrFriendInvite);
		Assert.Single(_game.Server.User(Invited)["requests"]);
	}

	[Fact]
	public void AnUnknownTagLeavesTheSearchViewAndAnEmptyOnePostsNothing()
	{
		PRFriendSearchView search = Search("999999");
		// With no match, the input view stays and no result card shows.
		Assert.True(search.viewSearch.activeSelf);
		Assert.False(search.viewFriend.activeSelf);

		// A type with no text empties the field; the search then posts nothing, leaving one
		// findfriend request.
		_host.Execute("type \"" + GameFixture.PathOf(search.editId.gameObject) + "\"");
		GameFixture.Tap(_host, search, "btnSearchTouch");
		_host.Execute("wait 1");
		Assert.Single(_game.Requests("findfriend"));
	}
}
