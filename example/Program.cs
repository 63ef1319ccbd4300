// Plays Unity's part: builds the scenes, steps frames, takes commands.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Builds the Game scene by hand, steps frames at 30 per second and runs text commands against live
/// components.
/// </summary>
public static class Program
{
	public static void Main(string[] args)
	{
		Start(args.Contains("android"), args.Contains("editor"));
		for (string line; (line = Console.ReadLine()) != null;) Command(line);
	}

	public static void Start(bool android, bool editor)
	{
		// Destroys all objects so Start can rebuild from scratch; ToList is needed because Destroy
		// removes entries from the list it walks.
		Engine.objects.ToList().ForEach(UnityEngine.Object.Destroy);
		Application.platform = android ? RuntimePlatform.Android : RuntimePlatform.LinuxPlayer;
		// LoadSceneAsync looks up these builders by scene name.
		Engine.scenes["Game"] = Game;
		Engine.scenes["Menu"] = () => { New<TCManager>(); New<APManager>(); };
		SceneManager.active = "Game";
		Engine.Build(() =>
		{
			var managers = Make("Managers");
			// The inactive Prefabs parent keeps the loading bar out of the live set, so it is
			// never woken or updated.
			var bar = Make("LoadingBar", Make("Prefabs", managers, false));
			Add<Text>(bar);
			Add<LocalGameData>(managers, ("loadingBar", Add<LoadingIndicatorBar>(bar)));
			Add<SoundMng>(managers, ("source", Add<AudioSource>(managers)), ("sounds", "[{'name':'Buy'},{'name':'Win'},{'name':'Click'}]"), ("musics", "[{'name':'Music'}]"));
			// Editor runs have no SaverGameData; otherwise it starts with one vehicle of speed
			// 180.
			if (!editor)
				Add<SaverGameData>(managers, ("fader", Add<CanvasGroup>(Make("Fader", managers))),
					("gameData", "{'vehicles':[{'speed':180}]}"));
			Game();
		});
	}

	static void Game()
	{
		var canvas = Make("Canvas");
		var hud = Make("HUD", canvas);
		Add<CanvasUI>(canvas, ("collectCounter", Counter("Drift", hud)), ("scoreCounter", Counter("Score", hud)), ("timeCounter", Counter("Time", hud)));
		New<BtnRateApp>(canvas, ("url", "market://details?id=drift.racing"), ("email", "support@drift.racing"));
		var prefabs = Make("Prefabs", null, false);
		var car = Make("Car", prefabs);
		Add<RCC_CarControllerV3>(car);
		Add<VehicleController>(car);
		var popups = new[] { "PopupPause", "PopupWin", "PopupLose", "PopupRateUs" }.Select(x => Make(x, prefabs)).ToList();
		Add<GamePopup>(popups[0]);
		// Win and Lose get a Text before their GamePopup so Open can show the reward.
		popups.GetRange(1, 2).ForEach(x => Add<GamePopup>(Add<Text>(x).gameObject));
		Add<RateUsPopup>(popups[3]);

		var game = New<GameController>(null, ("popupPause", popups[0]), ("popupWin", popups[1]), ("popupLose", popups[2]), ("popupRateUs", popups[3]),
			("panels", new List<CanvasGroup> { Add<CanvasGroup>(hud) }), ("settingsTypeLocation", "[{'skybox':{'name':'Day'}},{'typeLocation':1,'skybox':{'name':'Night'}}]"));
		New<ItemSpawner>(game.gameObject, ("prefabs", new List<GameObject> { car }));
		New<DriftCam>();
		Make("Road", New<LocationType>().gameObject);
		New<TCManager>();
		Engine.Call(game, "OnValidate");
	}

	static GameObject Make(string name, GameObject parent = null, bool active = true)
	{
		var o = new GameObject(name);
		o.transform.SetParent(parent?.transform);
		o.SetActive(active);
		return o;
	}

	static TextCounter Counter(string name, GameObject panel)
	{
		var o = Make(name, panel);
		return Add<TextCounter>(o, ("text", Add<Text>(o)));
	}

	static T Add<T>(GameObject o, params (string, object)[] fields) where T : Component => Fill(o.AddComponent<T>(), fields);
	static T New<T>(GameObject parent = null, params (string, object)[] fields) where T : Component => Add<T>(Make(typeof(T).Name, parent), fields);

	/// <summary>
	/// String values are converted by Engine.Convert; a name matching no field leaves field null,
	/// so SetValue throws.
	/// </summary>
	static T Fill<T>(T target, params (string name, object value)[] fields)
	{
		foreach (var (name, value) in fields)
		{
			var field = (FieldInfo)Engine.Member(target.GetType(), name);
			field.SetValue(target, Engine.Convert(value, field.FieldType));
		}
		return target;
	}

	public static void Command(string line)
	{
		var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0) return;
		if (words[0] == "wait")
		{
			// Each waited second is 30 steps of 1/30 s; then every visible Text with alpha above
			// zero is printed as name: text.
			for (var i = 0; i < float.Parse(words[1]) * 30; i++) Engine.Step(1 / 30f);
			Console.WriteLine(string.Join(" | ", UnityEngine.Object.FindObjectsOfType<Text>().Where(x => x.color.a > 0 && Visible(x.transform)).Select(x => $"{x.gameObject.name}: {x.text}")));
			return;
		}
		// Path: object name without its clone suffix, the first component having the next name,
		// then fields; Managers.gameData.mobileControlType Tilt lands on SaverGameData's enum.
		var path = words[0].Split('.');
		object target = Engine.objects.FirstOrDefault(x => x.activeInHierarchy && x.name.Replace("(Clone)", "") == path[0])?.comps.FirstOrDefault(x => Engine.Member(x.GetType(), path[1]) != null);
		foreach (var name in path[1..^1]) target = (Engine.Member(target?.GetType(), name) as FieldInfo)?.GetValue(target);
		// A method is called with the remaining words; a field is set from the next word, or
		// printed when none is given.
		var member = Engine.Member(target?.GetType(), path[^1]);
		if (member is MethodInfo) Engine.Call(target, path[^1], words[1..]);
		else if (words.Length > 1) Fill(target, (path[^1], words[1]));
		else Console.WriteLine($"{line} = {(member as FieldInfo)?.GetValue(target)}");
	}

	/// <summary>
	/// Past the root the transform is null and counts as visible; a CanvasGroup with alpha 0
	/// anywhere above hides the text.
	/// </summary>
	static bool Visible(Transform t) => !t || (t.GetComponent<CanvasGroup>()?.alpha ?? 1) > 0 && Visible(t.parent);
}
