// Stand-in for QuadaTroPlugin's GBPlugin, the game maker's native platform bridge, which the tournament
// screen asks for the device language. A small replacement written from the callers: the two-letter
// ISO 639-1 code of Application.systemLanguage ("es" for Spanish, the one language the caller tells
// apart, else "en").
using UnityEngine;

namespace QuadaTroPlugin
{
    public static class GBPlugin
    {
        public static string GetLanguage() { return Application.systemLanguage == SystemLanguage.Spanish ? "es" : "en"; }
    }
}
