// Stand-in for the GOG Galaxy integration (GalaxyManager, StatsAndAchievements; own replacement written from the game's calls). The Galaxy sign-in service is not rebuilt: achievements are kept in memory for the life of the process (until the host resets the world), never sent anywhere.
using System.Collections.Generic;
using UnityEngine;

/// <summary>The Galaxy connection: one per process, made on first use when the scene holds none.</summary>
public class GalaxyManager : MonoBehaviour
{
    private static GalaxyManager s_Instance;

    static GalaxyManager()
    {
        Host.WorldReset += () => s_Instance = null;
    }

    public static GalaxyManager Instance
    {
        get
        {
            if (s_Instance == null) s_Instance = FindObjectOfType<GalaxyManager>();
            if (s_Instance == null)
            {
                var go = new GameObject("GalaxyManager");
                DontDestroyOnLoad(go);
                s_Instance = go.AddComponent<GalaxyManager>();
            }
            return s_Instance;
        }
    }

    /// <summary>The achievements of the signed-in user (always there: no sign-in is needed here).</summary>
    public StatsAndAchievements StatsAndAchievements { get; } = new StatsAndAchievements();

    private void Awake()
    {
        if (s_Instance == null) s_Instance = this;
    }

    private void OnDestroy()
    {
        if (ReferenceEquals(s_Instance, this)) s_Instance = null;
    }
}

/// <summary>Unlocked achievements by API key, kept in memory.</summary>
public class StatsAndAchievements
{
    private static readonly HashSet<string> s_Unlocked = new HashSet<string>();

    static StatsAndAchievements()
    {
        Host.WorldReset += s_Unlocked.Clear;
    }

    public void SetAchievement(string apiKey) => s_Unlocked.Add(apiKey);

    public bool GetAchievement(string apiKey) => s_Unlocked.Contains(apiKey);

    /// <summary>Locks every achievement again.</summary>
    public void ResetStatsAndAchievements() => s_Unlocked.Clear();
}
