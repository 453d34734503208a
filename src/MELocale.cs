/*
 * Holds the current language and loads resources whose names carry its suffix, falling back to the
 * plain name. Init turns AUTO into the system language, uses FR for languages it does not list,
 * and passes the result to METext.Init. Before Init, the language is
 * CEngine.Settings.DefaultLanguage.
 */
using UnityEngine;
using System;

public enum LANGUAGES { AUTO, FR, EN, DE, ES };

public class MELocale : ScriptableObject
{

    public MELocale()
    {

    }
    /// <summary>
    /// Lowercase codes in LANGUAGES order, with index 0 for AUTO.
    /// </summary>
    public static string[] LangNames = new string[]{"auto", "fr", "en", "de", "es"};

    /// <summary>
    /// Set when the class is first used, so CEngine.Settings must be available by then.
    /// </summary>
    static LANGUAGES m_lang = CEngine.Settings.DefaultLanguage;
    public static LANGUAGES Language
    {
        get
        {
            return m_lang;
        }
    }

    #region Static functions
    public static void Init(LANGUAGES a_lang)
    {
        if (a_lang == LANGUAGES.AUTO)
        {
            switch (Application.systemLanguage)
            {
                case SystemLanguage.French:
                    a_lang = LANGUAGES.FR;
                    break;

                case SystemLanguage.German:
                    a_lang = LANGUAGES.DE;
                    break;

                case SystemLanguage.English:
                    a_lang = LANGUAGES.EN;
                    break;

                case SystemLanguage.Spanish:
                    a_lang = LANGUAGES.ES;
                    break;
                default:
                    a_lang = LANGUAGES.FR;
                    break;
            }

            MEConsole.Log("Auto language = " + a_lang, false);
        }

        m_lang = a_lang;
        METext.Init(m_lang);
    }

    public static T GetLocaleResource<T>(string a_filename) where T: UnityEngine.Object
    {
        T returned = null;

        // The constraint already admits only UnityEngine.Object types. IsSubclassOf is false for
        // UnityEngine.Object itself, so that exact type logs an error and returns null.
        if (!typeof(T).IsSubclassOf(typeof(UnityEngine.Object)))
        {
            Debug.LogError("The specified type (" + typeof(T).ToString() + ")cannot be assign to an object.");
            return returned;
        }

        // Enum values print by name, so for FR and "Title" the first try is "Title_FR", then
        // "Title".
        string l_path = a_filename + "_" + m_lang;
        returned = (T)Resources.Load(l_path, typeof(T));

        if (returned == null)
        {
            returned = (T)Resources.Load(a_filename, typeof(T));
        }

        if (returned == null)
            Debug.LogWarning("NOT FOUND " + a_filename);

        return returned; 
    }
    public static T GetLocaleResource<T>(T a_resource) where T : UnityEngine.Object
    {
        // Only the resource's name is used for the lookup.
        return GetLocaleResource<T>(a_resource.name);
    }

    public static AudioClip GetLocalizedAudioClip(AudioClip a_audioclip)
    {
        // Falls back to the given clip when neither a localized nor a same-named resource loads.
        AudioClip l_clip = GetLocaleResource<AudioClip>( a_audioclip.name);
        
        if (l_clip != null)
        {
            return l_clip;
        }
        return a_audioclip;
    }

    #endregion
}
