// Part of the player (the engine's part of starting the game): small helpers for the scene builders.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Player.Scenes
{
    public static class Ui
    {
        /// <summary>An empty object, at the root when parent is null.</summary>
        public static GameObject Object(Transform parent, string name, string tag = null)
        {
            var go = new GameObject(name);
            if (parent != null)
                go.transform.SetParent(parent, false);
            if (tag != null)
                go.tag = tag;
            return go;
        }

        /// <summary>
        /// The games' node prefab: the animator's usher states that the intro and outro wait for, a
        /// collider for the ray casts, and its DiscNodeController.
        /// </summary>
        public static DiscNodeController DiscNode(string name, float outroLength)
        {
            GameObject node = Engine.CreatePrefab(name);
            Animator animator = node.AddComponent<Animator>();
            animator.SetDefaultState("USHER.USHER_IDLE");
            animator.AddTransition("USHER_INTRO", "USHER.USHER_INTRO", 0.5f, "USHER.USHER_DONE");
            animator.AddTransition("USHER_OUTRO", "USHER.USHER_OUTRO", outroLength);
            node.AddComponent<SphereCollider>();
            return node.AddComponent<DiscNodeController>();
        }

        /// <summary>The symbol, drop shadow and overlay that a disc shows, hidden until it does.</summary>
        public static void DiscParts(DiscNodeController disc)
        {
            disc.refSymbol = Object(disc.transform, "Symbol");
            disc.refDropShadow = Object(disc.transform, "DropShadow");
            disc.refOverlay = Object(disc.transform, "Overlay");
            disc.refSymbol.SetActive(false);
            disc.refDropShadow.SetActive(false);
            disc.refOverlay.SetActive(false);
        }

        public static T Add<T>(Transform parent, string name) where T : Component
        {
            return Object(parent, name).AddComponent<T>();
        }

        public static Transform Canvas(string name)
        {
            GameObject go = Object(null, name);
            go.AddComponent<UnityEngine.Canvas>();
            return go.transform;
        }

        public static UnityEngine.Camera Camera(string name, string tag = null)
        {
            GameObject go = Object(null, name, tag);
            return go.AddComponent<UnityEngine.Camera>();
        }

        /// <summary>
        /// A menu screen: Animator with the In/Out bools, CanvasGroup and MenuScreenAnimController.
        /// </summary>
        public static Transform Screen(Transform canvas, string name)
        {
            GameObject go = Object(canvas, name);
            Animator animator = go.AddComponent<Animator>();
            animator.SetDefaultState("Hidden");
            animator.AddTransition("In", "In", 0.25f);
            animator.AddTransition("Out", "Out", 0.25f);
            go.AddComponent<CanvasGroup>();
            go.AddComponent<MenuScreenAnimController>();
            return go.transform;
        }

        public static Text Text(Transform parent, string name, string text)
        {
            Text t = Object(parent, name).AddComponent<Text>();
            t.text = text;
            return t;
        }

        /// <summary>A Button with a child "Text" label; the action stands for its inspector onClick binding.</summary>
        public static Button Button(Transform parent, string name, string label, Action onClick)
        {
            GameObject go = Object(parent, name);
            go.AddComponent<Image>();
            Button button = go.AddComponent<Button>();
            Text(go.transform, "Text", label);
            if (onClick != null)
                button.onClick.AddListener(() => onClick());
            return button;
        }

        public static InputField Input(Transform parent, string name, string text = "")
        {
            GameObject go = Object(parent, name);
            go.AddComponent<Image>();
            InputField input = go.AddComponent<InputField>();
            input.text = text;
            return input;
        }

        public static Toggle Toggle(Transform parent, string name, string label, bool isOn)
        {
            GameObject go = Object(parent, name);
            Toggle toggle = go.AddComponent<Toggle>();
            toggle.isOn = isOn;
            Text(go.transform, "Label", label);
            return toggle;
        }
    }
}
