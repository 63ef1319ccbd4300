/*
 * Singleton that keeps the player's save data across scene loads, reading save.json from
 * persistentDataPath on Awake and writing it only when SaveData is called.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using DG.Tweening;
using UniRx;
using UnityEngine;

public class SaverGameData : Singleton<SaverGameData>
{
    public enum SceneState
    {
        Menu, Game
    }

    public class GameData
    {
        public IntReactiveProperty money = new IntReactiveProperty(0);
        public IntReactiveProperty currentVehicle = new IntReactiveProperty(0);
        public List<VehicleData> vehicles = new List<VehicleData>();
        public LocalGameData.MobileControlType mobileControlType;
    }

    public class VehicleData
    {
        public float speed, handling, acceleration, braking;
    }

    public static SceneState sceneState;
    /// <summary>
    /// True once any instance exists, since Instance falls back to a scene search.
    /// </summary>
    public static bool IsInited => Instance;
    private static readonly JsonSerializerOptions json = new JsonSerializerOptions { IncludeFields = true };

    [SerializeField] private CanvasGroup fader;
    public GameData gameData = new GameData();
    public bool goInShop, isReplay;

    private string FilePath => Application.persistentDataPath + "/save.json";

    protected override void Awake()
    {
        base.Awake();
        DontDestroyOnLoad(gameObject);
        // A saved file replaces gameData outright, including any values set before Awake; with no
        // file the current values stay.
        if (File.Exists(FilePath)) gameData = JsonSerializer.Deserialize<GameData>(File.ReadAllText(FilePath), json);
    }

    public void SaveData()
    {
        File.WriteAllText(FilePath, JsonSerializer.Serialize(gameData, json));
    }

    public void Fader(bool show, float duration, Action onComplete)
    {
        // SetUpdate(true) runs the fade on unscaled time, so it still completes while timeScale is
        // 0.
        fader.DOFade(show ? 1f : 0f, duration).SetUpdate(true).OnComplete(onComplete);
    }
}
