/*
 * Shows one quote picked at random in Awake, with a shadow copy in a second Text. A coroutine
 * fades both in, holds them, and fades them out, while Update rewrites both texts every frame.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using System;
using UnityEngine.UI;

/// <summary>
/// A quote paired with its author, kept in the shared QuoteBase list and in the controller's chosen
/// entry.
/// </summary>
public class RandomQuote {
    public string Quote;
    public string Author;

    public RandomQuote(string quote, string author) {
        Quote = quote;
        Author = author;
    }
}
public class RandomQuoteController : MonoBehaviour {
    public RandomQuote RandomQuote;
    /// <summary>
    /// Delay is the hold time in seconds at full opacity; DelayFade is the length in seconds of
    /// each fade.
    /// </summary>
    public float Delay = 5f;
    public float DelayFade = 5f;
    public Text Text;
    public Text Shadow;

    static public List<RandomQuote> QuoteBase = new List<RandomQuote>() {
        new RandomQuote("In preparing for battle I have always found that plans are useless, but planning is indispensable.", "Dwight D. Eisenhower"),
        new RandomQuote("If the tanks succeed, then victory follows.", "Heinz Guderian"),
        new RandomQuote("Nobody ever defended anything successfully, there is only attack and attack and attack some more.", "George S. Patton"),
        new RandomQuote("Don't tell people how to do things, tell them what to do and let them surprise you with their results.", "George S. Patton"),
        new RandomQuote("Battle is an orgy of disorder.", "George S. Patton"),
        new RandomQuote("The engine of the tank is a weapon just as the main-gun.", "Heinz Guderian"),
        new RandomQuote("You hit somebody with your fist and not with your fingers spread.", "Heinz Guderian"),
        new RandomQuote("Don't fight a battle if you don't gain anything by winning.", "Erwin Rommel"),
        new RandomQuote("Every soldier must know, before he goes into battle, how the little battle he is to fight fits into the larger picture, and how the success of his fighting will influence the battle as a whole.", "Bernard Law Montgomery"),
        new RandomQuote("Leadership is intangible, and therefore no weapon ever designed can replace it.", "Omar N. Bradley"),
        new RandomQuote("We are not here to laugh.", "Charles de Gaulle"),
        new RandomQuote("There is no substitute for victory.", "Douglas MacArthur"),
        new RandomQuote("War is not only a matter of equipment, artillery, group troops or air force; it is largely a matter of spirit, or morale.", "Chiang Kai-shek"),
        new RandomQuote("The final outcome of a war is often determined by the degree of initiative shown on each side.", "Chiang Kai-shek"),
        new RandomQuote("The longer the battle lasts the more force we'll have to use!", "Georgy Zhukov")
    };

    private string GetQuoteText() {
        // The quote is wrapped in double quotes and followed by five spaces and the author.
        return "\"" + RandomQuote.Quote + "\"     " + RandomQuote.Author;
    }

    private void UpdateText() {
        string text = GetQuoteText();
        Text.text = text;
        Shadow.text = text;
    }

    private void Update() {
        UpdateText();
    }

    /// <summary>
    /// Starts both texts fully transparent and raises alpha by deltaTime / DelayFade each frame;
    /// with DelayFade 5 at 60 FPS that is about 0.0033 per frame, about 300 frames.
    /// </summary>
    private IEnumerator FadeAway() {
        Text.color = new Color(Text.color.r, Text.color.g, Text.color.b, 0);
        Shadow.color = new Color(Shadow.color.r, Shadow.color.g, Shadow.color.b, 0);
        
        float currentFade = 0;
        // Stops once alpha passes 0.99 and then snaps the main text to fully opaque.
        while (currentFade < 0.99f) {
            currentFade = Mathf.Min(1, currentFade + Time.deltaTime / DelayFade);
            Text.color = new Color(Text.color.r, Text.color.g, Text.color.b, currentFade);
            Shadow.color = new Color(Shadow.color.r, Shadow.color.g, Shadow.color.b, currentFade);
            yield return new WaitForEndOfFrame();
        }

        Text.color = new Color(Text.color.r, Text.color.g, Text.color.b, 1);
        // Holds for Delay seconds before fading out.
        yield return new WaitForSeconds(Delay);

        // The fade-out starts from the reached alpha and lowers it by the same per-frame step
        // until it drops to 0.01 or below, then both texts are set to zero alpha.
        while (currentFade > 0.01f) {
            currentFade = Mathf.Max(0, currentFade - Time.deltaTime / DelayFade);
            Text.color = new Color(Text.color.r, Text.color.g, Text.color.b, currentFade);
            Shadow.color = new Color(Shadow.color.r, Shadow.color.g, Shadow.color.b, currentFade);
            yield return new WaitForEndOfFrame();
        }

        Text.color = new Color(Text.color.r, Text.color.g, Text.color.b, 0);
        Shadow.color = new Color(Shadow.color.r, Shadow.color.g, Shadow.color.b, 0);
    }

    private void Awake() {
        System.Random rand = new System.Random();
        // Next() is never negative, so the modulo gives an index from 0 to Count - 1; an empty
        // QuoteBase would throw on the modulo by zero.
        RandomQuote = QuoteBase[rand.Next() % QuoteBase.Count];
        // The coroutine runs on this component, so it stops if the object is destroyed or
        // deactivated.
        StartCoroutine(FadeAway());
    }
}
