/*
 * Sets a language that has no strings and checks that it falls back to English. Known keys
 * translate, a placeholder such as #num_battles stays in the text unreplaced, and an unknown key
 * comes back unchanged.
 */
using UnityEngine;
using Xunit;

public class TranslatorTests
{
    [Fact]
    public void LanguageWithoutStringsFallsBackToEnglishAndUnknownKeysComeBackAsThemselves()
    {
        Translator.Instance.SetLanguage(SystemLanguage.Spanish);
        Assert.Equal("en", Translator.Instance.Language);
        Assert.Equal("ROUND", Translator.Instance.Token("battle_round"));
        Assert.Contains("#num_battles", Translator.Instance.Token("battle_history_last_battles"));
        Assert.Equal("no_such_key", Translator.Instance.Token("no_such_key"));
    }
}
