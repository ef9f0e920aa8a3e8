/*
 * Lets the user pick any number of files of any type and shows all their text in one Text field.
 * OnClick converts each picked path to a file URI, and one coroutine loads them in picking order,
 * writing the field only after every load finishes.
 */
using SFB;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// Sample for creating UI that relies on canvas
[RequireComponent(typeof(Button))]
public class CanvasSampleOpenFileTextMultiple : MonoBehaviour, IPointerDownHandler
{
    //sample
    public Text output;


    public void OnPointerDown(PointerEventData eventData)
    {
    }

    private void Start()
    {
        GetComponent<Button>().onClick.AddListener(OnClick);
    }

    private void OnClick()
    {
        var paths = StandaloneFileBrowser.OpenFilePanel("Open File", "", "", true);
        if (paths.Length > 0)
        {
            var urls = new List<string>(paths.Length);
            for (int i = 0; i != paths.Length; ++i)
            {
                urls.Add(new System.Uri(paths[i]).AbsoluteUri);
            }
            StartCoroutine(OutputRoutine(urls.ToArray()));
        }
    }

    private IEnumerator OutputRoutine(string[] urlArr)
    {
        string outputText = "";

        for (int i = 0; i < urlArr.Length; ++i)
        {
            var loader = new WWW(urlArr[i]);
            yield return loader;
            // Texts are joined with no separator, so files holding "ab" and "cd" show as "abcd".
            outputText += loader.text;
        }

        output.text = outputText;
    }
}
