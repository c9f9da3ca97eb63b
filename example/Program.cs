using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

// The start: does the part that Unity itself plays when the game opens, and no more. It opens the
// loading scene with its object, as the scene holds it (WaterShooty_GameLoder with the progress
// bar's Slider and Text), then runs the engine stand-in's frames until the level scene is active.
public static class Program
{
    public static int Main()
    {
        SceneManager.LoadScene("Loading");

        GameObject loader = new GameObject("GameLoder");
        loader.SetActive(false);
        WaterShooty_GameLoder gameLoder = loader.AddComponent<WaterShooty_GameLoder>();
        gameLoder._proSlider = new GameObject("Slider").AddComponent<Slider>();
        gameLoder.txtLoad = new GameObject("TxtLoad").AddComponent<Text>();
        loader.SetActive(true);

        string shown = "";
        Host.StepUntil(() =>
        {
            if (gameLoder.txtLoad.text != shown)
            {
                shown = gameLoder.txtLoad.text;
                Console.WriteLine(shown);
            }
            return SceneManager.GetActiveScene().name != "Loading" || Host.Quitted;
        });
        // The frame that activates the scene also fills the bar; it is shown once more.
        Host.Step();
        if (gameLoder.txtLoad.text != shown)
        {
            Console.WriteLine(gameLoder.txtLoad.text);
        }
        Console.WriteLine("Scene loaded: " + SceneManager.GetActiveScene().name);
        return 0;
    }
}
