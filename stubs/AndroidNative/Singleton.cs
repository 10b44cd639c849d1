// Stand-in for the Android/Google Play plugin's singleton base: a MonoBehaviour made on first use and kept across scenes.
using System;
using System.Collections;
using UnityEngine;

namespace SA.Common.Pattern
{
    public abstract class Singleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        static T _instance;

        public static T Instance
        {
            get
            {
                if (_instance == null)
                {
                    GameObject go = new GameObject(typeof(T).Name);
                    DontDestroyOnLoad(go);
                    _instance = go.AddComponent<T>();
                }
                return _instance;
            }
        }

        public static T instance { get { return Instance; } }

        // every result reaches its event on a later frame, as a network answer would
        protected void Later(Action answer)
        {
            StartCoroutine(Answer(answer));
        }

        IEnumerator Answer(Action answer)
        {
            yield return null;
            answer();
        }
    }
}

// namespaces the game's scripts name and use nothing of
namespace SA.Android.App
{
}

namespace SA.Common.Models
{
}
