// The host's part of the start: builds the 01_Start scene's objects as the scene would hold them, runs
// frames, presses Play once the splash has settled, and prints the log and the scene that opened.
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program
{
    public static int Main(string[] args)
    {
        if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("STANDIN_SERVER_URL")))
        {
            Console.Error.WriteLine("Set STANDIN_SERVER_URL to the platform API stand-in, e.g. http://127.0.0.1:8780");
            return 2;
        }
        Debug.Log("Data folder: " + Application.persistentDataPath);

        // 01_Start: the spinner and the splash, with the client id and secret an inspector would set.
        GameObject spinner = new GameObject("Spinner");
        GameObject container = new GameObject("Container");
        container.transform.parent = spinner.transform;
        container.SetActive(false);
        spinner.AddComponent<Midelio.SpinnerController>().Container = container;

        GameObject splash = new GameObject("SplashController");
        splash.SetActive(false);
        SplashController controller = splash.AddComponent<SplashController>();
        SetField(controller, "CLIENT_ID", Environment.GetEnvironmentVariable("STANDIN_CLIENT_ID") ?? "standin-client");
        SetField(controller, "CLIENT_SECRET", Environment.GetEnvironmentVariable("STANDIN_CLIENT_SECRET") ?? "standin-secret");
        splash.SetActive(true);

        StandIn.RunFrames(40);
        Debug.Log("Pressing Play");
        controller.Play();
        StandIn.RunUntil(() => SceneManager.GetActiveScene().name != "01_Start", 400);
        StandIn.RunFrames(10);

        string scene = SceneManager.GetActiveScene().name;
        Console.WriteLine("Scene opened: " + scene);
        if (scene == "03_Gamelist")
        {
            InformationController info = Midelio.Singleton<InformationController>.Instance;
            Console.WriteLine("Logged in as " + Globals.GetUsername() + " (" + info.access + "), first name " + info.first_name
                + ", classes " + (info.classes == null ? 0 : info.classes.Count) + ", kids " + info.children.students.Count);
        }
        return 0;
    }

    static void SetField(object target, string name, object value)
    {
        target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);
    }
}
