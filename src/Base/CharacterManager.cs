/*
 * Owns the live characters through a lazily created singleton. It hands out increasing integer
 * UIDs, puts each character's GameObject under a shared Characters root, and keeps both a list for
 * per-frame ticking in creation order and a UID dictionary for lookup. Init must run before
 * CreateCharacter, since it creates that root. Destroying a character removes it from both
 * collections, takes its UID out of its grid node's list and destroys its GameObject.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Base
{
    //角色管理者：创建、查找、每帧驱动、销毁角色
    public class CharacterManager
    {
        public const int PlayerLayer = 8;
        public const int NPCLayer = 9;

        public static CharacterManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new CharacterManager();
                }
                return _instance;
            }
        }

        private static CharacterManager _instance = null;

        public event Action<Character> CreateEvent;

        public List<Character> Characters
        {
            get { return _characters; }
        }

        private List<Character> _characters = new List<Character>();
        private Dictionary<int, Character> _uidCharacters = new Dictionary<int, Character>();
        private Transform _root;
        /// <summary>
        /// Init and DestroyAll leave this counter alone, so UIDs keep increasing and are not handed
        /// out twice; the first is 1.
        /// </summary>
        private int _lastUID;

        public void Init()
        {
            _characters.Clear();
            _uidCharacters.Clear();
            // Creates the transform that CreateCharacter parents each new character object under.
            _root = new GameObject("Characters").transform;
        }

        public int CreateCharacter(CharacterSetting setting)
        {
            int uid = ++_lastUID;
            GameObject obj = new GameObject("Character_" + uid);
            obj.transform.parent = _root;

            Character character = new Character();
            character.Init(uid, setting, obj.transform);
            _characters.Add(character);
            _uidCharacters[uid] = character;

            // Raised after the character is in both collections, so a handler can already find it
            // through GetCharacter.
            if (CreateEvent != null)
                CreateEvent(character);

            return uid;
        }

        public Character GetCharacter(int uid)
        {
            Character character;
            // Returns null for an unknown or already destroyed UID.
            _uidCharacters.TryGetValue(uid, out character);
            return character;
        }

        public void DestroyCharacter(int uid)
        {
            Character character = GetCharacter(uid);
            // Unknown UIDs, including ones already destroyed, are ignored.
            if (character == null)
                return;

            _characters.Remove(character);
            _uidCharacters.Remove(uid);
            Release(character);
        }

        public void DestroyAll()
        {
            // Releases each character first and then empties both collections at once, rather than
            // removing them one at a time.
            for (int i = 0; i < _characters.Count; i++)
            {
                Release(_characters[i]);
            }
            _characters.Clear();
            _uidCharacters.Clear();
        }

        //离开网格并销毁物体
        private void Release(Character character)
        {
            if (character.GridNode != null)
                character.GridNode.UnitIDs.Remove(character.UID);
            // Unity destroys the object at the end of the frame, so it still exists for the rest
            // of this one.
            GameObject.Destroy(character.ThisTransform.gameObject);
        }

        // Characters created during the loop (a convoy growing) are ticked in the same frame.
        public void Update()
        {
            for (int i = 0; i < _characters.Count; i++)
            {
                _characters[i].Update();
            }
        }

        public void FixedUpdate()
        {
            for (int i = 0; i < _characters.Count; i++)
            {
                _characters[i].FixedUpdate();
            }
        }

        public void OnDrawGizmos()
        {
            for (int i = 0; i < _characters.Count; i++)
            {
                _characters[i].OnDrawGizmos();
            }
        }

        public void OnGUI()
        {
            // Characters draw nothing of their own: names and HUD come from the UI panels.
        }
    }
}
