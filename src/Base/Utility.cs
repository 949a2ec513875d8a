/*
 * Static helpers for save files, JSON, timed callbacks, layers and time text. Save data is JSON
 * under the persistent data path, written with options that keep fields and drop properties. Timed
 * callbacks sit in one shared list that Core.Update drives through UpdateWaits. Each wait fires
 * once and is then removed, and ClearWaits discards all pending ones.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;
using UnityEngine;

namespace Base
{
    public static class Utility
    {
        //等待: Frames > 0 按帧, 否则按时间
        private class Wait
        {
            /// <summary>
            /// Counts down once per UpdateWaits call; zero means the wait is timed by EndTime
            /// instead.
            /// </summary>
            public int Frames;
            public float EndTime;
            public Action<AsyncResult> Callback;
            public AsyncResult Result;
        }

        private static List<Wait> _waits = new List<Wait>();

        //存档按[Serializable]的规则: 只有公有字段
        private static JsonSerializerOptions _jsonOptions = new JsonSerializerOptions
        {
            IncludeFields = true,
            NumberHandling = JsonNumberHandling.AllowNamedFloatingPointLiterals,
            TypeInfoResolver = new DefaultJsonTypeInfoResolver
            {
                Modifiers = { SerializeFieldsOnly }
            }
        };

        //随游戏发布的配置和脚本所在的目录, 以'/'结尾
        public static string AppDataScriptUrl
        {
            get
            {
                // Trimming first keeps exactly one separator at the end.
                return Path.TrimEndingDirectorySeparator(AppContext.BaseDirectory) + "/";
            }
        }

        //读取存档, 没有时返回default
        public static T LoadData<T>(string key)
        {
            string path = GetDataPath(key);
            if (!File.Exists(path))
            {
                return default(T);
            }

            try
            {
                // Only JSON errors are caught; IO errors while reading propagate to the caller.
                return UnSerialize<T>(File.ReadAllBytes(path));
            }
            catch (JsonException e)
            {
                Debug.LogError("[Utility.LoadData] " + path + ": " + e.Message);
                return default(T);
            }
        }

        public static void SaveData<T>(string key, T instance)
        {
            string path = GetDataPath(key);
            // The key may contain folders, so the directory is created before writing; an existing
            // file is overwritten.
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllBytes(path, Serialize<T>(instance));
        }

        public static byte[] Serialize<T>(T instance)
        {
            return JsonSerializer.SerializeToUtf8Bytes<T>(instance, _jsonOptions);
        }

        public static T UnSerialize<T>(byte[] bytes)
        {
            return JsonSerializer.Deserialize<T>(bytes, _jsonOptions);
        }

        //seconds秒(游戏时钟)后回调, 由Core.Update驱动
        public static void WaitForTime(float seconds, Action<AsyncResult> callback, object state)
        {
            Wait wait = new Wait();
            // EndTime is an absolute Time.time value, which advances with scaled time.
            wait.EndTime = Time.time + seconds;
            AddWait(wait, callback, state);
        }

        //frames帧后回调(至少1帧), 由Core.Update驱动
        public static void WaitForFrames(int frames, Action<AsyncResult> callback, object state)
        {
            Wait wait = new Wait();
            // Example: frames 3 fires on the third UpdateWaits call after this one.
            wait.Frames = Math.Max(1, frames);
            AddWait(wait, callback, state);
        }

        //设置物体及其所有子物体的层
        public static void SetLayer(GameObject go, int layer)
        {
            go.layer = layer;

            Transform tf = go.transform;
            for (int i = 0; i < tf.childCount; i++)
            {
                SetLayer(tf.GetChild(i).gameObject, layer);
            }
        }

        //秒 -> "m:ss"
        public static string GetFormatTime_FromSeconds(float seconds)
        {
            // Example: 125.7 truncates to 125 and gives "2:05"; negatives give "0:00"; minutes are
            // not wrapped into hours.
            int total = Math.Max(0, (int)seconds);
            return string.Format("{0}:{1:D2}", total / 60, total % 60);
        }

        //回调中加入的等待从下一帧开始计
        internal static void UpdateWaits()
        {
            // Iterates over a copy so callbacks can add or clear waits without disturbing the
            // loop.
            Wait[] waits = _waits.ToArray();
            for (int i = 0; i < waits.Length; i++)
            {
                Wait wait = waits[i];
                bool due = wait.Frames > 0 ? --wait.Frames == 0 : Time.time >= wait.EndTime;
                // Remove fails when a callback earlier in this pass cleared the list, so that wait
                // is skipped rather than fired.
                if (!due || !_waits.Remove(wait))
                {
                    continue;
                }

                try
                {
                    if (null != wait.Callback)
                    {
                        wait.Callback(wait.Result);
                    }
                }
                catch (Exception e)
                {
                    // Exceptions are logged so one failing callback does not stop the rest.
                    Debug.LogException(e);
                }
            }
        }

        internal static void ClearWaits()
        {
            _waits.Clear();
        }

        private static void AddWait(Wait wait, Action<AsyncResult> callback, object state)
        {
            wait.Callback = callback;
            // Each wait gets its own result whose AsyncState carries the caller's state back to
            // the callback.
            wait.Result = new AsyncResult();
            wait.Result.AsyncState = state;
            _waits.Add(wait);
        }

        private static string GetDataPath(string key)
        {
            // Example: key "save/player" maps to save/player.json under the persistent data path.
            return Path.Combine(Application.persistentDataPath, key + ".json");
        }

        private static void SerializeFieldsOnly(JsonTypeInfo typeInfo)
        {
            if (typeInfo.Kind != JsonTypeInfoKind.Object)
            {
                return;
            }

            for (int i = typeInfo.Properties.Count - 1; i >= 0; i--)
            {
                // Members backed by a property rather than a field have a non-FieldInfo attribute
                // provider and are removed; counting down keeps the remaining indices valid.
                if (!(typeInfo.Properties[i].AttributeProvider is FieldInfo))
                {
                    typeInfo.Properties.RemoveAt(i);
                }
            }
        }
    }
}
