// Stand-in for the dialogue system, which can't be had here: only the members that the game's scripts,
// the start and the tests call, written from those callers. Its Lua is real: it hands on to MoonSharp.
using System;
using System.Linq.Expressions;
using System.Reflection;
using MoonSharp.Interpreter;

namespace PixelCrushers.DialogueSystem
{
    /// <summary>The one Lua environment that conversations' scripts run in.</summary>
    public static class Lua
    {
        private static readonly Script s_script = new Script();

        /// <summary>Makes that method of that object callable from Lua under that name.</summary>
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
        /// <summary>The method that the lambda calls.</summary>
        public static MethodInfo GetMethodInfo(Expression<Action> _expression)
        {
            return ((MethodCallExpression)_expression.Body).Method;
        }
    }

    public static class DialogueManager
    {
        /// <summary>Shows the alert, here on the console.</summary>
        public static void ShowAlert(string _message)
        {
            Console.WriteLine(_message);
        }
    }
}
