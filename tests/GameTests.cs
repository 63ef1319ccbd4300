/*
 * xUnit tests that rebuild the world with Program.Start and then drive it with the same text
 * commands Program reads, checking captured console output and component state. Start deletes
 * save.json unless keepSave is set, so a test begins with default save data. Run points Console at
 * a fresh buffer on each call, so its result holds only what those commands printed.
 */
using System.Linq;
using Unity.Linq;
using UnityEngine;
using Xunit;
using static UnityEngine.Object;
using static Xunit.Assert;

public class GameTests
{
	const string Pause = "GameController.OpenPopupPause";

	static void Start(bool android = false, bool editor = false, bool keepSave = false)
	{
		if (!keepSave) System.IO.File.Delete(Application.persistentDataPath + "/save.json");
		Program.Start(android, editor);
	}

	static string Run(params string[] commands)
	{
		var output = new System.IO.StringWriter();
		System.Console.SetOut(output);
		commands.ToList().ForEach(Program.Command);
		return output.ToString();
	}

	/// <summary>
	/// Splitting on text leaves one piece after each occurrence, so Single passes only when text
	/// appears exactly once; a Play Win b gives the pieces a and b and keeps only b.
	/// </summary>
	static void Once(string text, string output) => Single(output.Split(text)[1..]);
	static int Money => SaverGameData.Instance.gameData.money.Value;

	[Fact]
	public void RaceWithSaveDataIsWonWhenTheTimeRunsOut()
	{
		Start();
		Equal(0, Time.timeScale);
		False(FindObjectOfType<LocationType>().gameObject.Children().Single().activeSelf);
		Contains("CREATING WORLD 25%", Run("wait 0.1"));
		Matches("Play Music\n.*Time: 1:00\n$", Run("wait 1"));
		var car = FindObjectOfType<VehicleController>();
		Equal((180, RCC_CarControllerV3.WheelType.FWD, true, 1), (car.Rcc.maxspeed, car.Rcc._wheelTypeChoise, car.Rcc.engineRunning, Time.timeScale));
		Equal(RenderSettings.skybox.name == "Night", car.HeadLightsOn);
		// Speed 60 with full steering for 30 frames of 1/30 s builds 60 drift points, which move
		// into score once steering returns to 0.
		EndsWith("Drift: 60 | Score: 0 | Time: 0:59\n", Run("Car.speed 60", "Car.steerInput 1", "wait 1"));
		EndsWith("Drift: 0 | Score: 60 | Time: 0:58\n", Run("Car.steerInput 0", "wait 1"));
		Run("wait 47.3");
		// Once the time counter blinks, two back-to-back half-second waits land in opposite
		// phases, so exactly one of them prints Time.
		NotEqual(Run("wait 0.5").Contains("Time"), Run("wait 0.5").Contains("Time"));
		var end = Run("wait 15");
		Once("Play Win", end);
		EndsWith("(Clone): 60\n", end);
		Equal(60, Money);
	}

	[Fact]
	public void PauseRateUsMoneyLoseAndMobileControl()
	{
		Start();
		Contains("Play Click", Run("wait 1", Pause));
		Equal("\n", Run("wait 2"));
		EndsWith("Time: 1:00\n", Run("PopupPause.Close", "wait 0.6"));
		Contains("OpenURL market://details?id=drift.racing", Run("BtnRateApp.OnClick", "PopupRateUs.Rate"));
		Contains("Play Buy", Run("GameController.AddMoney 30"));
		EndsWith("(Clone): 100\n", Run("GameController.LoseGame", "wait 1"));
		Equal(130, Money);
		foreach (var (type, tilt, wheel) in new[] { ("Tilt", true, false), ("Wheel", false, true), ("Touch", false, false) })
		{
			// The path reaches SaverGameData through Managers, and the type name is parsed into
			// the enum.
			Run("Managers.gameData.mobileControlType " + type, "wait 0.1");
			Equal((tilt, wheel), (RCC_Settings.Instance.useAccelerometerForSteering, RCC_Settings.Instance.useSteeringWheelForSteering));
		}
	}

	[Fact]
	public void SceneChangesSaveAndTheSaveIsReadBack()
	{
		Start();
		var menu = Run("wait 1", "GameController.AddMoney 40", Pause, "PopupPause.Menu true", "wait 2");
		Contains("Stop Music", menu);
		DoesNotContain("Java", menu);
		True(SaverGameData.Instance.goInShop);
		Null(FindObjectOfType<GameController>());
		Equal(1, Time.timeScale);
		// Start rebuilds every object, so money 40 can only come back from the save.json that the
		// scene change left.
		Start(keepSave: true);
		Run("wait 1", Pause, "PopupPause.Restart", "wait 2");
		Equal(40, Money);
		True(SaverGameData.Instance.isReplay);
		NotNull(FindObjectOfType<GameController>());
	}

	[Fact]
	public void EditorPlaysWithoutSaveData()
	{
		Start(editor: true);
		Equal("Day", RenderSettings.skybox.name);
		DoesNotContain("CREATING", Run("wait 1", "GameController.DebugSwichDayNight", "GameController.LoadMenu", "wait 2"));
		Equal("Night", RenderSettings.skybox.name);
		Equal(FindObjectOfType<VehicleController>().transform, FindObjectOfType<DriftCam>().target);
		Contains("Play Win", Run("LocationType.CheatWinLevel", "wait 5.1"));
	}

	[Fact]
	public void PluginStartsOnAndroid()
	{
		Start(android: true);
		var game = Run("wait 1");
		Once("Runable.run", game);
		DoesNotContain("Gdpr", game);
		var menu = Run(Pause, "PopupPause.Menu false", "wait 1");
		Once("Runable.run", menu);
		Once("initAndShowApGdpr", menu);
	}
}
