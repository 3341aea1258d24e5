// The start of the library: it plays the engine's part on the Unity stand-in. It builds a small
// scene of the library's own components, runs frames until the action's steps have run, and
// prints what they saved and read.
using System;
using AlsaVik;
using UnityEngine;

public static class Program
{
    static xActionParam Step(GameObject Target, string Member, float Delay, params object[] Args)
    {
        xActionParam Param = new xActionParam { Target = Target, ComponentName = "xActionObject", MemberName = Member, Delay = Delay };
        Param.Initialize();
        for (int i = 0; i < Args.Length; i++) Param[i] = Args[i];
        return Param;
    }

    public static int Main()
    {
        GameObject Menu = new GameObject("Menu", typeof(xActionObject));

        xAction Action = new GameObject("OnStartAction").AddComponent<xAction>();
        Action.Type = xAction.eType.OnStart;
        Action.Params.Add(Step(Menu, "xActionObject/SaveLocalString/(String,String)", 0, "greeting", "hello"));
        Action.Params.Add(Step(Menu, "xActionObject/LoadLocalString/(String)", 0, "greeting"));
        xActionParam Echo = Step(Menu, "xActionObject/SaveLocalString/(String,String)", 0, "echo", "");
        Echo.Link[1] = 1;
        Action.Params.Add(Echo);
        Action.Params.Add(Step(Menu, "xActionObject/SaveLocalInt/(String,Int32)", 0.5f, "visits", 3));

        bool Done = Engine.RunUntil(() => PlayerPrefs.GetInt("visits") == 3, 5);

        Console.WriteLine("greeting = " + PlayerPrefs.GetString("greeting"));
        Console.WriteLine("read back = " + Action.Params[1].Return);
        Console.WriteLine("echo = " + PlayerPrefs.GetString("echo"));
        Console.WriteLine("visits (saved 0.5 s later) = " + PlayerPrefs.GetInt("visits"));
        return Done ? 0 : 1;
    }
}
