/*
 * Builds GameObjects and their components in code and fills their serialized fields by reflection,
 * the way a scene file would. Object creates and parents the object. Add puts a component on it
 * and passes each (field, value) pair to Set in the given order. The UI helpers Button, Slider,
 * Text and LabelledSlider chain these calls into small ready-made widgets.
 */
using System;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// What a scene or prefab file would hold, written in code: objects, components and the
    /// values of their serialized fields.
    /// </summary>
    public static class Build
    {
        public static GameObject Object(string name, Transform parent = null, bool active = true)
        {
            var go = new GameObject(name);

            // With worldPositionStays false, the new object keeps its identity local transform, so
            // it sits at the parent's pivot rather than at the world origin.
            if (parent != null)
                go.transform.SetParent(parent, false);

            // Activation is set last, after parenting. Passing false leaves a hidden object that a
            // view can switch on later.
            go.SetActive(active);
            return go;
        }

        public static T Add<T>(GameObject go, params (string field, object value)[] fields) where T : Component
        {
            var component = go.AddComponent<T>();

            // Pairs are applied one by one in argument order, so a later pair for the same field
            // overwrites an earlier one.
            foreach ((string field, object value) in fields)
                Set(component, field, value);

            return component;
        }

        public static T Add<T>(string name, Transform parent, params (string field, object value)[] fields) where T : Component =>
            Add<T>(Object(name, parent), fields);

        /// <summary>Sets a serialized field by name, as the inspector would.</summary>
        public static void Set(object target, string field, object value)
        {
            // Walks from the runtime type up through its base types and takes the first declared
            // field of that name, so a derived class's field wins over a same-named one on a base.
            // An auto-property is matched through its backing field, so Set(quotas, "Days", 3)
            // works whether Days is a field or a property.
            for (Type type = target.GetType(); type != null; type = type.BaseType)
            {
                FieldInfo info = type.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    ?? type.GetField($"<{field}>k__BackingField", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);

                if (info != null)
                {
                    info.SetValue(target, value);
                    return;
                }
            }

            // No type in the chain declared the name, so nothing was set and the caller gets an
            // exception naming the runtime type.
            throw new ArgumentException($"{target.GetType().Name} has no field {field}");
        }

        public static Button Button(string name, Transform parent, string label = null)
        {
            var button = Add<Button>(name, parent);
            // The label is a child named after the button plus "Label". With no label given, it
            // shows the button's own name.
            Add<TextMeshProUGUI>(name + "Label", button.transform).text = label ?? name;
            return button;
        }

        public static Slider Slider(string name, Transform parent, float min, float max)
        {
            var slider = Add<Slider>(name, parent);
            slider.maxValue = max;
            slider.minValue = min;
            return slider;
        }

        public static TMP_Text Text(string name, Transform parent, string text = "")
        {
            var label = Add<TextMeshProUGUI>(name, parent);
            label.text = text;
            return label;
        }

        /// <summary>A slider with its value label, as the settings panels have them.</summary>
        public static Slider LabelledSlider(string name, Transform parent, float min, float max, int digits)
        {
            Slider slider = Slider(name, parent, min, max);
            // The value text is a child of the slider named name + "Value". SliderView receives
            // the text, the digit count and the slider itself through their serialized fields.
            Add<Game.Infrastructure.Core.UI.Base.SliderView>(slider.gameObject,
                ("_text", Text(name + "Value", slider.transform)), ("_digits", digits), ("_slider", slider));
            return slider;
        }
    }
}
