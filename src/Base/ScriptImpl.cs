/*
 * Runs Lua files and calls Lua global functions through one MoonSharp interpreter. Init must run
 * first; until then DoFile and CallFunction only log a warning. Files load from ScriptRoot, and
 * their top-level code defines the globals that CallFunction later looks up.
 */
using System.IO;
using MoonSharp.Interpreter;
using UnityEngine;

namespace Base
{
    //Lua脚本(MoonSharp): 脚本在Utility.AppDataScriptUrl + "Lua/"下, 不向Lua开放C#对象
    public class ScriptImpl
    {
        private Script _script;

        public string ScriptRoot
        {
            get
            {
                return Utility.AppDataScriptUrl + "Lua/";
            }
        }

        //创建Lua虚拟机, print写入Debug.Log
        public void Init()
        {
            // The soft sandbox preset leaves out the io module, system os calls and dynamic code
            // loading. Calling Init again starts a fresh interpreter and drops earlier globals.
            _script = new Script(CoreModules.Preset_SoftSandbox);
            _script.Options.DebugPrint = s => Debug.Log(s);
        }

        public void DoFile(string fileName)
        {
            if (null == _script)
            {
                Debug.LogWarning("[ScriptImpl.DoFile] Lua is off: " + fileName);
                return;
            }

            string path = ScriptRoot + fileName;
            if (!File.Exists(path))
            {
                Debug.LogWarning("[ScriptImpl.DoFile] not found: " + path);
                return;
            }

            try
            {
                // The file name is the chunk name, so error messages point at it; only interpreter
                // errors are caught, while file read errors propagate.
                _script.DoString(File.ReadAllText(path), null, fileName);
            }
            catch (InterpreterException e)
            {
                Debug.LogError("[ScriptImpl.DoFile] " + e.DecoratedMessage);
            }
        }

        //调用Lua全局函数
        public void CallFunction(string functionName)
        {
            if (null == _script)
            {
                Debug.LogWarning("[ScriptImpl.CallFunction] Lua is off: " + functionName);
                return;
            }

            // A missing global comes back as nil, so it fails the type check below and is logged
            // rather than thrown.
            DynValue function = _script.Globals.Get(functionName);
            if (function.Type != DataType.Function)
            {
                Debug.LogWarning("[ScriptImpl.CallFunction] no Lua function: " + functionName);
                return;
            }

            try
            {
                _script.Call(function);
            }
            catch (InterpreterException e)
            {
                Debug.LogError("[ScriptImpl.CallFunction] " + e.DecoratedMessage);
            }
        }
    }
}
