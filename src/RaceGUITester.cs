/*
 * Drives RaceGUI without a running game. Start wires the arrow, nitro and pause callbacks, adds
 * two pipes, sets the objective text, and shows the tutorial for the level at index 1 of the JSON
 * levels array, which pause shows again. Update maps function keys to hp, time and objective
 * changes in steps of 0.1, each clamped to the range 0 to 1, and to score steps of 50. Letter keys
 * start powerup countdowns and show or hide the combo.
 */
using System;
using System.Collections;
using Boomlagoon.JSON;
using UnityEngine;

public class RaceGUITester : MonoBehaviour
{
    public RaceGUI raceGui;
    public TextAsset jsonLevels;

    bool nitro = false;
    int score = 0;
    float objective = 0;
    float hp = 1, time = 1;
    
    /// <summary>
    /// One lock for each powerup id 0 to 4, so pressing the key again while that countdown runs is
    /// ignored.
    /// </summary>
    bool[] powerupLocks = new bool[5];

    void Start()
    {
        raceGui.onLeftArrowPressed = OnLeftArrowPressed;
        raceGui.onRightArrowPressed = OnRightArrowPressed;
        raceGui.onNitroPressed = OnNitroPressed;
        raceGui.onPausePressed = OnPausePressed;
        raceGui.AddPipe(0.5f);
        raceGui.AddPipe(0.2f);
        raceGui.SetObjectiveText("8080");

        // The JSON needs a "levels" array with at least two entries.
        JSONArray levelsJSON = JSONObject.Parse(jsonLevels.text).GetValue("levels").Array;

        var level = new GameState.LevelSpecific();
        level.Load(levelsJSON[1].Obj, null);
        raceGui.ShowTutorial(level);
    }

    void OnLeftArrowPressed()
    {
        Debug.Log("left arrow pressed");
    }

    void OnRightArrowPressed()
    {
        Debug.Log("right arrow pressed");
    }

    void OnNitroPressed()
    {
        // Toggles the nitro flag and passes the same value to both the effect and the nitro
        // display.
        nitro = !nitro;
        raceGui.SetNitroEffect(nitro);
        raceGui.SetNitro(nitro);
    }

    void OnPausePressed()
    {
        Debug.Log("pause pressed!");
        JSONArray levelsJSON = JSONObject.Parse(jsonLevels.text).GetValue("levels").Array;
        
        var level = new GameState.LevelSpecific();
        level.Load(levelsJSON[1].Obj, null);
        raceGui.ShowTutorial(level);
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.F1))
        {
            hp -= 0.1f;
            if (hp < 0)
                hp = 0;
            raceGui.SetHP(hp);
        }
        if (Input.GetKeyDown(KeyCode.F2))
        {
            hp += 0.1f;
            if (hp > 1)
                hp = 1;
            raceGui.SetHP(hp);
        }
        if (Input.GetKeyDown(KeyCode.F3))
        {
            time -= 0.1f;
            if (time < 0)
                time = 0;
            raceGui.SetTime(time);
        }
        if (Input.GetKeyDown(KeyCode.F4))
        {
            time += 0.1f;
            if (time > 1)
                time = 1;
            raceGui.SetTime(time);
        }
        if (Input.GetKeyDown(KeyCode.F5))
        {
            objective += 0.1f;
            if (objective > 1)
                objective = 1;
            raceGui.SetObjective(objective);
        }
        if (Input.GetKeyDown(KeyCode.F6))
        {
            objective -= 0.1f;
            if (objective < 0)
                objective = 0;
            raceGui.SetObjective(objective);
        }
        if (Input.GetKeyDown(KeyCode.F7))
        {
            score += 50;
            raceGui.SetScore(score);
        }
        if (Input.GetKeyDown(KeyCode.Q))
        {
            StartCoroutine(Routine_Powerup(0, 5));
        }
        if (Input.GetKeyDown(KeyCode.W))
        {
            StartCoroutine(Routine_Powerup(1, 10));
        }
        if (Input.GetKeyDown(KeyCode.E))
        {
            StartCoroutine(Routine_Powerup(2, 12));
        }
        if (Input.GetKeyDown(KeyCode.R))
        {
            StartCoroutine(Routine_Powerup(3, 15));
        }
        if (Input.GetKeyDown(KeyCode.T))
        {
            StartCoroutine(Routine_Powerup(4, 8));
        }

        if (Input.GetKeyDown(KeyCode.C))
        {
            raceGui.ShowCombo("10");
        }

        if (Input.GetKeyDown(KeyCode.V))
        {
            raceGui.HideCombo();
        }

        if (Input.GetKeyDown(KeyCode.T))
        {
            raceGui.ShowEndOfTimeText();
        }
    }

    /// <summary>
    /// Sets the remaining time, waits one physics step, then subtracts fixedDeltaTime; at 0.02 s
    /// steps a 5-second powerup takes about 250 steps before it is hidden and unlocked.
    /// </summary>
    private IEnumerator Routine_Powerup(int id, float time)
    {
        if (powerupLocks[id])
            yield break;

        powerupLocks[id] = true;
        raceGui.ShowPowerup(id);
        float t = time;
        while (t > 0)
        {
            raceGui.SetPowerupTime(id, t);
            yield return new WaitForFixedUpdate();
            t -= Time.fixedDeltaTime;
        }
        raceGui.HidePowerup(id);
        powerupLocks[id] = false;
    }
}
