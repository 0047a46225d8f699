/*
 * Declares concrete, [Serializable] closed forms of SerializableDictionaryBase that map string and
 * int keys to game objects, textures and floats, so each can be used directly as a serialized
 * field type.
 */
using System;
using System.Xml.Serialization;
using UnityEngine;

namespace RotaryHeart.Lib.SerializableDictionary
{
    #region Implementations

    [Serializable]
    public class StringGameObjectDictionary : SerializableDictionaryBase<string, UnityEngine.GameObject> { }

    [Serializable]
    public class StringTexture2DDictionary : SerializableDictionaryBase<string, UnityEngine.Texture2D> { }

    [Serializable]
    public class StringFloatDictionary : SerializableDictionaryBase<string, float> { }

    [Serializable]
    public class IntGameObjectDictionary : SerializableDictionaryBase<int, GameObject> { }

    #endregion
}
