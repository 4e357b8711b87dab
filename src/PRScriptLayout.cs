/*
 * Plays a scripted dialogue stored as an embedded JSON string. Awake picks one of two scripts by
 * the static IsNormal flag, parses it and reads its path prefixes; nextScript then takes one entry
 * of the "script" array per call. An entry can fire a named event, set text to type out, and
 * place, re-face and highlight a speaker portrait created on demand. Update reveals the text
 * character by character, then bobs the Mark. TouchBegin finishes the typing or advances, unless
 * isEvent blocks input; EventFinished clears that flag and may advance or run timed fades whose
 * iTween callbacks call back into it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Utilities;

public class PRScriptLayout : MonoBehaviour
{
    /// <summary>
    /// Count of characters of originString currently revealed. It is reset to 0 by each new text
    /// entry and raised by Update, and it stops at the text length because typing ends once the
    /// shown prefix equals the full text.
    /// </summary>
    int curIdx = 0;
    /// <summary>
    /// Frames counted since the last character was revealed; Update reveals one more character
    /// every fifth frame.
    /// </summary>
    int animFrame = 0;
    
    /// <summary>
    /// Path prefixes read from the script's "prefab" and "resource" keys. A speaker prefab is
    /// loaded from prefix_prefab plus the speaker key, and a face sprite path is prefix_resource
    /// plus a face value.
    /// </summary>
    string prefix_prefab = string.Empty;
    string prefix_resource = string.Empty;
    
    /// <summary>
    /// Parsed script. Its "info" object maps each speaker key to face names and to a "pos" table of
    /// named [x, y] anchored positions, and "script" holds the ordered entry array.
    /// </summary>
    Newtonsoft.Json.Linq.JObject Script;
    /// <summary>
    /// Speaker portraits created so far, keyed by the entry's "player" value. Each speaker is
    /// instantiated once and reused until naru_start or custom_rinne_start destroys them all.
    /// </summary>
    Dictionary<string, GameObject> dialog;
    /// <summary>
    /// Index of the entry nextScript reads next; it only moves forward, except through
    /// SetScriptIndex.
    /// </summary>
    int scriptIdx = 0;

    /// <summary>
    /// Text currently on the panel. Update keeps typing while it differs from originString, so
    /// making the two equal, as TouchBegin does, ends the animation at once.
    /// </summary>
    string cacheString = string.Empty;
    string originString = string.Empty;
    /// <summary>
    /// While true, TouchBegin ignores input. Any event entry sets it, and so do the fade steps in
    /// EventFinished; EventFinished clears it on entry.
    /// </summary>
    bool isEvent = false;

    public Text Panel;
    public RectTransform Mark;

    /// <summary>
    /// Resting position of Mark, captured in Awake. The bob offset in Update is always added to
    /// this stored value rather than to the current position, so the mark does not drift.
    /// </summary>
    Vector2 fixedMarkPos;

    /// <summary>
    /// Static, so it must be set before this component's Awake runs to have an effect: true selects
    /// the first script literal, false the second.
    /// </summary>
    public static bool IsNormal = true;
    public bool PlayOnAwake = true;

    string _normalScript;
    string _ingameScript;

    /// <summary>
    /// Only moves the cursor; the entry at idx is read on the next nextScript call. An index at or
    /// past the array length makes nextScript do nothing.
    /// </summary>
    public void SetScriptIndex(int idx)
    {
        scriptIdx = idx;
    }

    void Awake()
    {
        
		_normalScript = "{\"prefab\":\"Tutorial/\",\"resource\":\"Tutorial/tutorial|\",\"info\":{\"rinne\":{\"normal\":\"01_normal\",\"frown\":\"02_frown\",\"sad\":\"03_sad\",\"smile\":\"04_smile\",\"calm\":\"05_calm\",\"pos\":{\"right\":[155,423],\"center\":[0,423]}},\"peacock\":{\"normal\":\"peacock_eye1\",\"angry\":\"peacock_eye2\",\"pos\":{\"left\":[-206,-35]}}},\"script\":[{\"text\":\"りんね、今度はどこへいくのじゃ？\",\"player\":\"peacock\",\"face\":\"normal\",\"pos\":\"left\",\"show\":\"this\"},{\"text\":\"この先に、プリズムのきらめきを必要としている世界が！\",\"player\":\"rinne\",\"pos\":\"right\",\"face\":\"normal\",\"show\":\"this\"},{\"text\":\"ふむ。たしかに感じるが、なにかいやな予感が......。\",\"player\":\"peacock\",\"face\":\"angry\",\"pos\":\"left\"},{\"text\":\"だいじょうぶ、さぁ！いくわよ、ピコック！\",\"player\":\"rinne\",\"face\":\"smile\",\"pos\":\"right\"},{\"event\":\"custom_broken_rainbow\"},{\"text\":\"うわっ！ちょっとまって、りんね！おい！プリズムのきらめきが失われておるのじゃ！\",\"player\":\"peacock\",\"pos\":\"left\",\"face\":\"angry\"},{\"text\":\"フェザーが！\",\"player\":\"rinne\",\"face\":\"sad\",\"pos\":\"right\"},{\"event\":\"custom_fall_rinne\"},{\"text\":\"\",\"show\":\"this\",\"face\":\"calm\",\"pos\":\"center\",\"player\":\"rinne\",\"event\":\"rinne_start\"},{\"text\":\"わたし......りんね.あなたはだれ？\",\"show\":\"this\",\"face\":\"calm\",\"pos\":\"center\",\"player\":\"rinne\"},{\"event\":\"enter_nick\"},{\"text\":\"キラキラ......「%USER%」のきらめき、感じる。あなたならできる。\",\"pos\":\"center\",\"player\":\"rinne\",\"face\":\"calm\"},{\"text\":\"プリズムのきらめきがきえてしまうと、\nこの世界のプリズムショーは失われる！\",\"pos\":\"center\",\"player\":\"rinne\",\"face\":\"frown\"},{\"text\":\"七色に光る心をあつめて、プリズムのきらめきを守ってほしいの...！\",\"pos\":\"center\",\"player\":\"rinne\",\"face\":\"frown\"},{\"text\":\"そうだ！まずはプリズムショーは何なのか、教えてあげるわ。\",\"pos\":\"center\",\"player\":\"rinne\",\"face\":\"normal\"},{\"event\":\"play_game\"},{\"text\":\"大丈夫！みんなのきらめきならきっと......\",\"pos\":\"center\",\"player\":\"rinne\",\"face\":\"normal\"},{\"text\":\"おねがいします...！\",\"pos\":\"center\",\"player\":\"rinne\",\"face\":\"normal\"},{\"event\":\"naru_start\"},{\"text\":\"なるちゃんと「%USER%」のプリズムのきらめきを合わせばプリズムショーができるよ！\"},{\"text\":\"「プリズムショー」ボタンをタッチすると始まるよ。\"},{\"event\":\"start_main\"},{\"text\":\"楽曲を選択してみて！\"},{\"event\":\"start_list\"},{\"text\":\"次は友達選択。今回はあんと一緒にやってみよう！\"},{\"event\":\"start_friend\"},{\"text\":\"さあ、プリズムショーを始めましょう！\"},{\"event\":\"start_play\"},{\"text\":\"よく頑張ったね！いまのようにショーを成功させたら、ここで得点とジャンプの回数を見れるよ！\"},{\"event\":\"rank_up\"},{\"text\":\"EXPを集めてランクアップ！\nランクアップすると、スタミナもフルチャージ！\nときどきプレゼントがもらえることもあるからチェックしてね。\"},{\"event\":\"receive_stone\"},{\"text\":\"やったね！プリズムストーンゲット！\nストーンには7つのブランドがあり、メンバーにデコる事ができるんだ。今すぐやってみよう！\"},{\"event\":\"end_result\"},{\"text\":\"メンバーに関するメニューは左下のメンバーアイコンをクリック！\"},{\"event\":\"start_card\"},{\"text\":\"「デコる」はメンバーを強化させるメニューです。タッチしてみよう！\"},{\"event\":\"start_deco\"},{\"text\":\"デコるメンバーを選んでね。\"},{\"event\":\"enable_deco\"},{\"text\":\"さっきのショーで獲得したストーンでデコってみましょう！右下の「デコる」ボタンが明るくなるまでラブリーストーンをタッチしてみましょう。\"},{\"event\":\"next_anim\"},{\"text\":\"デコる準備ができました！「デコる」ボタンをタッチしてみましょう！\"},{\"event\":\"next_anim\"},{\"text\":\"このように「デコる」ことでメンバーたちを成長させることができます。これからもこのメニューを使ってみてね！\"},{\"event\":\"go_main\"},{\"text\":\"成長したメンバーともう一回プリズムショーをやってみよう！\"},{\"event\":\"start_main\"},{\"text\":\"今回はノーマルモードのプリズムショーに挑戦してみましょう。\"},{\"event\":\"next_anim\"},{\"text\":\"友達のブランドと、曲のブランドが同じだと、より高得点が出ます！\"},{\"event\":\"next_anim\"},{\"event\":\"take_lovestone\"},{\"text\":\"ペアとも「ラブリン」が登場！メンバーのブランドと同じペアともをパートナーにできるよ。メンバーの能力も上がります！また、メンバー進化の素材にもなるよ。\"},{\"event\":\"go_main\"},{\"event\":\"start_card\"},{\"text\":\"次は「ペアとも」ボタンをタッチしてみよう。\"},{\"event\":\"start_pet\"},{\"text\":\"メンバーと同じブランドのペアともをパートナーにできます。\"},{\"event\":\"pet_info\"},{\"text\":\"パートナーにするメンバーを選択してみましょう。今回はなるのパートナーにしてみます！\"},{\"event\":\"next_anim\"},{\"text\":\"ペアともとパートナーになると得点も高くなります。\"},{\"text\":\"ペアともは、コインを使ってデコると成長させることができます！今だけ特別に、最高LVまでデコって成長させてみましょう！\"},{\"event\":\"pet_levelup\"},{\"text\":\"ペアともをデコりました！次はメンバーを進化させてましょう。\"},{\"event\":\"go_evolve\"},{\"text\":\"進化メニューをタッチしてみましょう。\"},{\"event\":\"start_evolve\"},{\"text\":\"進化させるメンバーを選択してみましょう。\"},{\"event\":\"select_evolve\"},{\"text\":\"メンバーを進化させるためには、レベルが「最大」と表示されているメンバーで、さらに親密度が最大になったメンバー、デコLV最大のペアとも、プリズムストーン、ゴールドが必要だよ。今だけ特別に、足りないストーンとコインをプレゼントします！進化させてみましょう。\"},{\"event\":\"card_evolve\"},{\"text\":\"なるのレアリティ（レア度）がRに進化したよ！これでチュートリアルは完了！ジェム5個をプレゼントします！ギフトBOXをチェックしてね。\"},{\"event\":\"tutorial_end\"}]}";
		_ingameScript = "{\"prefab\":\"Tutorial/\",\"resource\":\"Tutorial/tutorial|\",\"info\":{\"rinne\":{\"normal\":\"01_normal\",\"frown\":\"02_frown\",\"sad\":\"03_sad\",\"smile\":\"04_smile\",\"calm\":\"05_calm\",\"pos\":{\"right\":[155,423],\"center\":[0,423]}}},\"script\":[{\"text\":\"プリズムショースタート！降りてくるノートがストーンに重なるタイミングで、タッチして！\",\"show\":\"this\",\"face\":\"normal\",\"pos\":\"center\",\"player\":\"rinne\"},{\"event\":\"single_touch\"},{\"text\":\"タイミング良くタッチすると得点が上がるので、高得点を目指してね！\",\"pos\":\"center\",\"player\":\"rinne\",\"face\":\"normal\"},{\"event\":\"fail_note\"},{\"text\":\"タイミングを逃したら、ライフバーが減ってしまうから気をつけてね！\",\"pos\":\"center\",\"player\":\"rinne\",\"face\":\"frown\"},{\"text\":\"長いしっぽのノートは長押しで、ノートが終わったら指を離そう！\",\"pos\":\"center\",\"player\":\"rinne\",\"face\":\"normal\"},{\"event\":\"long_touch\"},{\"text\":\"しっぽが横につながっているロングノートはしっぽに沿って指を動かそう。\",\"pos\":\"center\",\"player\":\"rinne\",\"face\":\"normal\"},{\"event\":\"swipe_touch\"},{\"text\":\"プリズムショーで高得点を取ると、プリズムライブの新しいステージへ進めるよ。では、今すぐプリズムジャンプをやってみよう。\",\"pos\":\"center\",\"player\":\"rinne\",\"face\":\"normal\"},{\"event\":\"jump\"},{\"text\":\"あなたのプレー次第でジャンプの回数が決まるんだ！\",\"pos\":\"center\",\"player\":\"rinne\",\"face\":\"smile\"},{\"event\":\"healing\"},{\"text\":\"スキルはノートチェンジ、ヒーリングなどがあって、ショーをする際に助けになるよ。\",\"pos\":\"center\",\"player\":\"rinne\",\"face\":\"normal\"},{\"event\":\"end_game\"},{\"text\":\"もう一回やってみよう！\",\"pos\":\"center\",\"player\":\"rinne\",\"face\":\"sad\"},{\"event\":\"retry\"},{}]}";

        Script = JObject.Parse(IsNormal ? _normalScript : _ingameScript);
        isEvent = false;

        JToken ptoken;
        // A missing "prefab" or "resource" key leaves that prefix as the empty string.
        if (Script.TryGetValue("prefab", out ptoken))
        {
            prefix_prefab = ptoken.Value<string>();
        }

        if (Script.TryGetValue("resource", out ptoken))
        {
            prefix_resource = ptoken.Value<string>();
        }

        dialog = new Dictionary<string, GameObject>();

        // Mark is optional; every use of it in this class is null-checked.
        if (Mark != null)
        {
            fixedMarkPos = Mark.anchoredPosition;
        }

		// With PlayOnAwake false, nothing is shown until another caller invokes nextScript, for
		// example after SetScriptIndex.
		if ( PlayOnAwake )
			nextScript ();
    }

    // Update is called once per frame
    void Update()
    {
        // Typing phase, which runs while the displayed prefix differs from the full text. An empty
        // new text clears the panel in one frame and then counts as complete.
        if (cacheString != originString)
        {
            // The prefix is taken before curIdx grows. The frame that shows the last character is
            // therefore the one that makes both strings equal and ends typing.
            cacheString = originString.Substring(0, curIdx);
            Panel.text = cacheString;

            // The post-increment compares the old value: frames with animFrame 0 to 3 fail, and
            // the fifth sees 4 > 3. One character therefore appears per five frames, which is 12
            // per second at 60 fps.
            if (animFrame++ > 3)
            {
                animFrame = 0;
                curIdx++;
            }

            if (Mark != null)
            {
                Mark.gameObject.SetActive(false);
            }
        }
        else
        {
            if (Mark != null)
            {
                // PingPong maps time onto 0..π and back, so the sine runs 0 to 1 to 0 once per
                // second. Adding 1 and scaling by 20 gives an offset of 20 to 40 above the resting
                // position, e.g. 40 at t = 0.5 s.
                float offset_y = ((Mathf.Sin(Mathf.PingPong(Time.time * Mathf.PI, Mathf.PI)) + 1.0f) * 20);

                Mark.gameObject.SetActive(true);
                Mark.anchoredPosition = new Vector2(fixedMarkPos.x, fixedMarkPos.y + offset_y);
            }
        }
    }

    /// <summary>
    /// Reads the entry at scriptIdx and steps past it, then applies its keys in a fixed order:
    /// event, text, player with pos and face, then highlight. An entry with only an event leaves
    /// the previous text on screen, an empty entry just consumes a step, and past the end of the
    /// array the call does nothing.
    /// </summary>
    public void nextScript()
    {
        if (scriptIdx < Script["script"].Value<JArray>().Count)
        {
            // The index is incremented before the entry is handled, so any nested nextScript call
            // made while this entry is handled reads the following entry, not this one again.
            JObject data = Script["script"][scriptIdx++].Value<JObject>();

            JToken token;

            if (data.TryGetValue("event", out token))
            {
                string _event = token.Value<string>();
                // Blocks touch advancing until EventFinished clears the flag, whatever the event
                // did or if its name matched no branch; set first, so an event that finishes at once keeps it clear.
                isEvent = true;
                dLog.Debug("Call Event : " + _event);
                // Each branch hands work to another component and returns without waiting. The
                // script moves on only through a later nextScript call, and touches stay blocked
                // until EventFinished runs.
                if (_event == "custom_broken_rainbow")
                {
                    PRTutorialScene.Instance.NextAnimation();
                }
                else if (_event == "custom_fall_rinne")
                {
                    PRTutorialScene.Instance.NextAnimation();
                }
                else if (_event == "rinne_start")
                {
                    PRUISound.Instance.PlayTutorialMusic("start_3");
                }
                else if (_event == "enter_nick")
                {
                    PRTutorialScene.Instance.NextAnimation();
                }
                else if (_event == "play_game")
                {
                    PRTutorialScene.Instance.StartAnimation(_event);
                }
                else if (_event == "naru_start")
                {
                    // Destroys every speaker portrait, plus the objects named Hide and
                    // custom_fall_rinne_end; the latter is the black overlay that EventFinished
                    // creates. Clearing the dictionary makes later speakers get created afresh.
                    foreach (var item in dialog)
                    {
                        Destroy(item.Value);
                    }
                    dialog.Clear();

                    Destroy(GameObject.Find("Hide"));
                    Destroy(GameObject.Find("custom_fall_rinne_end"));

                    PRTutorialScene.Instance.NextAnimation();
                }
                else if (_event == "start_main")
                {
                    PRTutorialScene.Instance.StartAnimation(_event);
                }
                else if (_event == "start_list")
                {
                    PRTutorialScene.Instance.NextAnimation();
                }
                else if (_event == "start_friend")
                {
                    PRTutorialScene.Instance.NextAnimation();
                }
                else if (_event == "start_play")
                {
                    PRTutorialScene.Instance.NextAnimation();
                }
                else if (_event == "rank_up")
                {
                    PRTutorialScene.Instance.NextAnimation();
                }
                else if (_event == "receive_stone")
                {
                    PRTutorialScene.Instance.NextAnimation();
                }
                else if (_event == "end_result")
                {
                    // The result flag is cleared before the main view is added, and the scene
                    // animation starts only in the callback, once that view has been added.
                    PRApplication.IsResultView = false;
                    PRUI.Instance.AddViewWithAni(PRUI.UI_TYPE.MAIN, true, (go) =>
                    {
                        PRTutorialScene.Instance.StartAnimation(_event);
                    });

                }
                else if (_event == "start_card")
                {
                    PRTutorialScene.Instance.StartAnimation(_event);
                }
                else if (_event == "start_deco")
                {
                    PRTutorialScene.Instance.StartAnimation(_event);
                }
                else if (_event == "enable_deco")
                {
                    PRTutorialScene.Instance.NextAnimation();
                }
                else if (_event == "go_main")
                {
                    PRTutorialScene.Instance.StartAnimation(_event);
                }
                else if (_event == "take_lovestone")
                {
                    PRTutorialScene.Instance.NextAnimation();
                }
                else if (_event == "start_pet")
                {
                    PRTutorialScene.Instance.StartAnimation(_event);
                }
                else if (_event == "pet_info")
                {
                    PRTutorialScene.Instance.NextAnimation();
                }
                else if (_event == "pet_levelup")
                {
                    PRTutorialScene.Instance.NextAnimation();
                }
                else if (_event == "go_evolve")
                {
                    PRTutorialScene.Instance.NextAnimation();
                }
                else if (_event == "start_evolve")
                {
                    PRTutorialScene.Instance.StartAnimation(_event);
                }
                else if (_event == "card_evolve")
                {
                    PRTutorialScene.Instance.NextAnimation();
                }
                else if (_event == "select_evolve")
                {
                    PRTutorialScene.Instance.NextAnimation();
                }
                else if (_event == "tutorial_end")
                {
                    PRTutorialScene.Instance.StartAnimation(_event);
                }
                else if (_event == "start_gacha")
                {
                    PRTutorialScene.Instance.StartAnimation("go_gacha");
                }
                else if (_event == "disable_dialog")
                {
                    PRTutorialScene.Instance.StartAnimation(_event);
                }
                else if (_event == "next_anim")
                {
                    PRTutorialScene.Instance.NextAnimation();
                }
                else if (_event == "single_touch" || _event == "fail_note" || _event == "long_touch" || _event == "swipe_touch" || _event == "jump" || _event == "healing")
                {
                    // These gameplay prompt events advance MSGameScript one step, while end_game
                    // and retry below pass their own name to RunScript.
                    MSGameScript.Instance.NextScript();
                }
                else if (_event == "end_game" || _event == "retry")
                {
                    MSGameScript.Instance.RunScript(_event);

                }
            }

            if (data.TryGetValue("text", out token))
            {
                String text = token.Value<string>();
                // The placeholder is replaced with the account's user name as it is at this
                // moment, so a name set after Awake is still used.
                text = text.Replace("%USER%", PRAccount.Instance.UserName);

                originString = text;
                // Restarting at zero makes Update type the new line from its first character. If
                // the new text equals a line already fully shown, cacheString already matches it
                // and nothing is retyped.
                curIdx = 0;
                animFrame = 0;
            }

            if (data.TryGetValue("player", out token))
            {
                string player = token.Value<string>();

                GameObject obj;

                // On a speaker's first appearance, its prefab is loaded from Resources at
                // prefix_prefab followed by the player key.
                if (!dialog.TryGetValue(player, out obj))
                {
                    obj = Instantiate(Resources.Load<GameObject>(prefix_prefab + player)) as GameObject;
                    obj.transform.SetParent(transform, false);
                    // After SetParent the new portrait is the last child. Index childCount - 2
                    // moves it one place earlier, so the child that was last before keeps drawing
                    // over it.
                    obj.transform.SetSiblingIndex(transform.childCount - 2);
                    if (obj != null)
                    {
                        dialog[player] = obj;
                    }
                }

                if (data.TryGetValue("pos", out token))
                {
                    // The pos name is looked up in this speaker's own table under info, and
                    // elements 0 and 1 become the anchored x and y. For example, a [155, 423] pair
                    // places the portrait at (155, 423).
                    var pos = Script["info"][player]["pos"][token.Value<string>()];
                    float x = pos[0].Value<float>();
                    float y = pos[1].Value<float>();

                    obj.GetComponent<RectTransform>().anchoredPosition = new Vector2(x, y);
                }


                if (data.TryGetValue("face", out token))
                {
                    // Only prefabs with a child named face get a new sprite; others keep their
                    // image.
                    Transform trans = obj.transform.FindChild("face");
                    if (trans != null)
                    {
                        var _resource = prefix_resource + Script["info"][player][token.Value<string>()].Value<string>();
                        var face = trans.GetComponent<Image>();

                        // The resource prefix ends in '|', so the joined string splits into a
                        // sheet path for LoadAll and a sprite name to match. For example,
                        // "Tutorial/tutorial|" + "01_normal" gives sheet "Tutorial/tutorial" and
                        // sprite "01_normal".
                        var resources = _resource.Split('|');

                        Sprite[] sprites = null;

                        sprites = Resources.LoadAll<Sprite>(resources[0]);

                        if (sprites != null)
                        {
                            foreach (var sprite in sprites)
                            {
                                // The first sprite with a matching name wins. With no match the
                                // face keeps its previous sprite, but SetNativeSize still runs.
                                if (sprite.name == resources[1])
                                {
                                    face.sprite = sprite;
                                    break;
                                }
                            }
                        }

                        face.SetNativeSize();
                    }
                }

                // Every image of this entry's speaker is tinted full white, and every other
                // portrait is dimmed to 0.2 grey. Entries without a player skip this step, so the
                // previous highlight stays.
                foreach (var item in dialog)
                {
                    Color color;
                    if (item.Value == obj)
                    {
                        color = new Color(1.0f, 1.0f, 1.0f);
                    }
                    else
                    {
                        color = new Color(0.2f, 0.2f, 0.2f);
                    }

                    Image[] imgs = item.Value.GetComponentsInChildren<Image>();
                    foreach (var imgitem in imgs)
                    {
                        imgitem.color = color;
                    }
                }
            }
        }
        else
        {
        }
    }

    /// <summary>
    /// Called by other components, and by iTween oncomplete callbacks on this object, when an
    /// event's work is done. Clearing isEvent first re-enables touches; the two fade steps below
    /// set it again because they start further timed work. Unlisted names only unblock input.
    /// </summary>
    public void EventFinished(string event_name)
    {
        isEvent = false;

        if (event_name == "game_1")
        {
            nextScript();
        }
        else if (event_name == "game_2")
        {
            nextScript();
        }
        else if (event_name == "custom_fall_rinne")
        {
            Destroy(GameObject.Find(event_name));
        }
        else if (event_name == "custom_fall_rinne_end")
        {
            // Hides every child before the overlay is added, while this object itself stays active
            // so the iTween callback below can still reach it.
            for (int i = 0; i < transform.childCount; i++)
            {
                transform.GetChild(i).gameObject.SetActive(false);
            }
            transform.gameObject.SetActive(true);

            isEvent = true;

            Panel.text = string.Empty;

            // The overlay is named after this event so that naru_start can later find and destroy
            // it. Placing it first makes it draw behind the other children.
            var obj = Instantiate(Resources.Load<GameObject>(prefix_prefab + "black")) as GameObject;
            obj.name = event_name;
            obj.transform.SetParent(transform, false);
            obj.transform.SetAsFirstSibling();

            // It starts fully transparent; iTween waits 1.5 s, fades alpha to 1 over 1 s, then
            // calls EventFinished("custom_rinne_start") on this object.
            obj.GetComponent<Image>().color = new Color(0.0f, 0.0f, 0.0f, 0.0f);

            iTween.FadeTo(obj, iTween.Hash("delay", 1.5f, "alpha", 1, "time", 1.0f, "easetype", iTween.EaseType.linear, "oncomplete", "EventFinished", "oncompletetarget", gameObject, "oncompleteparams", "custom_rinne_start"));
        }
        else if (event_name == "custom_rinne_start")
        {
            // Input stays blocked through the fade-in and the 1 s wait below.
            isEvent = true;

            foreach (var item in dialog)
            {
                Destroy(item.Value);
            }

            dialog.Clear();

            // The next entry is read before the children are reactivated, so a portrait it creates
            // is included in the loop below. The black overlay is skipped by name and stays opaque
            // behind them.
            nextScript();

            for (int i = 0; i < transform.childCount; i++)
            {
                var child = transform.GetChild(i);

                if (child.name != "custom_fall_rinne_end")
                {
                    child.gameObject.SetActive(true);

                    Image img = child.GetComponent<Image>();
                    if (img != null)
                    {
                        // Each child with an Image is made transparent and faded, with its
                        // children, to full alpha over 1 s. Children without an Image are only
                        // reactivated.
                        img.color = new Color(img.color.r, img.color.g, img.color.b, 0.0f);
                        iTween.FadeTo(child.gameObject, iTween.Hash("includechildren", true, "alpha", 1, "time", 1.0f, "easetype", iTween.EaseType.linear));
                    }
                }
            }

            // MoveBy is given no amount here; it only schedules EventFinished("next_script") after
            // a 1 s delay, which then reads the following entry.
            iTween.MoveBy(gameObject, iTween.Hash(
                "delay", 1.0f,
                "oncomplete", "EventFinished",
                "oncompletetarget", gameObject,
                "oncompleteparams", "next_script"
                ));

        }
        else if (event_name == "next_script")
        {
            nextScript();
        }
        else if (event_name == "tutorial_end")
        {
            nextScript();
        }
    }

    /// <summary>
    /// Acts only on touch end while no event blocks input. The first tap during typing shows the
    /// whole line at once, and the next tap advances; other touch phases are ignored.
    /// </summary>
    public void TouchBegin(dAction action)
    {
        if (isEvent == true)
            return;

        if (action.phase == TouchPhase.Ended)
        {
            if (cacheString != originString)
            {
                cacheString = originString;
                Panel.text = originString;
            }
            else
            {
                nextScript();
            }
        }
    }
}
