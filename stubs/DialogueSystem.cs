// Stand-in for the dialogue system: only the members that are called. Its Lua is MoonSharp's.
using System;
using System.IO;
using System.Linq.Expressions;
using System.Reflection;
using MoonSharp.Interpreter;

namespace PixelCrushers.DialogueSystem;

public static class Lua
{
    private static readonly Script s_script;

    /// <summary>Silences MoonSharp's note that Unity's script loader is missing.</summary>
    static Lua()
    {
        TextWriter console = Console.Out;
        Console.SetOut(TextWriter.Null);
        s_script = new Script();
        Console.SetOut(console);
    }

    public static void RegisterFunction(string _name, object _target, MethodInfo _method)
    {
        s_script.Globals[_name] = CallbackFunction.FromMethodInfo(s_script, _method, _target);
    }

    public static void UnregisterFunction(string _name)
    {
        s_script.Globals.Remove(_name);
    }

    /// <summary>Runs Lua code as a conversation's script does.</summary>
    public static void Run(string _code)
    {
        s_script.DoString(_code);
    }
}

public static class SymbolExtensions
{
    public static MethodInfo GetMethodInfo(Expression<Action> _expression)
    {
        return ((MethodCallExpression)_expression.Body).Method;
    }
}

public static class DialogueManager
{
    public static void ShowAlert(string _message)
    {
        Console.WriteLine(_message);
    }
}
