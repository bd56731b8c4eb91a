/*
 * Replaces gender placeholders in text with the word for a chosen gender. A placeholder is a
 * bracketed male form, such as "[he]", or the same word capitalised, such as "[He]". The gender
 * comes from an Options object. The parameterless constructor sets it to Male, and Detokenize
 * treats Both as Male.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class TokenReplacer {
    public class Options {
        public Gender gender;
    }

    /// <summary>
    /// Each token's key is its male form. Only Male and Female have entries.
    /// </summary>
    private readonly Token<Gender>[] genderTokens = new Token<Gender>[] {
        new Token<Gender>( "man", new Dictionary<Gender, string>() {
            { Gender.Male, "man" },
            { Gender.Female, "woman" },
        } ),
        new Token<Gender>("he", new Dictionary<Gender, string>() {
            { Gender.Male, "he" },
            { Gender.Female, "she" },
        } ),
        new Token<Gender>("his", new Dictionary<Gender, string>() {
            { Gender.Male, "his" },
            { Gender.Female, "her" },
        } ),
        new Token<Gender>("him", new Dictionary<Gender, string>() {
            { Gender.Male, "him" },
            { Gender.Female, "her" },
        } ),
        new Token<Gender>("brother", new Dictionary<Gender, string>() {
            { Gender.Male, "brother" },
            { Gender.Female, "sister" },
        } ),
        new Token<Gender>("wife", new Dictionary<Gender, string>() {
            { Gender.Male, "wife" },
            { Gender.Female, "husband" },
        } ),
        new Token<Gender>("son", new Dictionary<Gender, string>() {
            { Gender.Male, "son" },
            { Gender.Female, "daughter" },
        } ),
        new Token<Gender>("king", new Dictionary<Gender, string>() {
            { Gender.Male, "king" },
            { Gender.Female, "queen" },
        } ),
    };

    private Options options;

    public TokenReplacer() {
        this.options = new Options() {
            gender = Gender.Male
        };
    }

    /// <summary>
    /// Keeps the caller's Options object itself, so later changes to its gender affect later
    /// Detokenize calls.
    /// </summary>
    public TokenReplacer( Options options ) {
        this.options = options;
    }

    public string Detokenize( string text ) {
        Gender gender = options.gender;
        // Both has no entry in any token. GetValue would return an empty string, and
        // FirstLetterToUpper would then throw on it.
        if ( options.gender == Gender.Both ) {
            gender = Gender.Male;
        }

        string detoken, retoken;
        // Each token gets two passes, lower-case and capitalised. For Female, "[He] gave [his]
        // [son]" becomes "She gave her daughter". Replace is case-sensitive, so a form such as
        // "[HE]" is left as is.
        for ( int i = 0; i < genderTokens.Length; i++ ) {
            detoken = "[" + genderTokens[i].token + "]";
            retoken = genderTokens[i].GetValue( gender );
            text = text.Replace( detoken, retoken );

            detoken = "[" + FirstLetterToUpper( genderTokens[i].token ) + "]";
            retoken = FirstLetterToUpper( retoken );
            text = text.Replace( detoken, retoken );
        }

        return text;
    }

    /// <summary>
    /// Needs a non-empty string, because str[0] throws on empty input.
    /// </summary>
    public string FirstLetterToUpper( string str ) {
        return Char.ToUpper( str[0] ) + str.Substring( 1 );
    }

    private struct Token<T> {
        public string token;
        public Dictionary<T, string> values;

        public Token( string token, Dictionary<T, string> values ) {
            this.token = token;
            this.values = values;
        }

        /// <summary>
        /// A key with no entry yields an empty string.
        /// </summary>
        public string GetValue( T key ) {
            if ( values.ContainsKey( key ) ) {
                return values[key];
            }
            return string.Empty;
        }
    };
}
