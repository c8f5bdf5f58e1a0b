/*
 * Sends a forgot-password request for the entered username and email, and reports the result in a
 * coloured message that fades in and hides itself after five seconds. ForgotPassword checks the
 * inputs, shows the spinner and starts the request. The web API then runs OnAPIForgotPW with the
 * reply, which hides the spinner and picks the message.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using MiniJSON;
using SybeNex;
using SybeNex.Events;
using SybeNex.Models;
using SybeNex.Net;
using SybeNex.Utility;
using SybeNex.Utility.MessageBox;

public class ForgotController : MonoBehaviour
{
    public UIInput Email_Input;
    public UIInput Username_Input;
    public TweenAlpha MessageTween;
    public UILabel MessageLabel;

    public void ForgotPassword()
    {
        // Both fields are required. If either is empty, the validation text shows in red and no
        // request is sent.
        if (string.IsNullOrEmpty(Email_Input.value) || string.IsNullOrEmpty(Username_Input.value))
        {
            ShowErrorMessage(Localization.Get("forgotpass_validation"), true);
            return;
        }

        GameEvents.ShowSpinner(true);

        Dictionary<string, object> jsonParams = new Dictionary<string, object>();
        jsonParams.Add(WebKeys.METHOD_NAME, WebValues.METHOD_FORGOT_PW);
        jsonParams.Add(WebKeys.USERNAME, Username_Input.value);
        jsonParams.Add(WebKeys.EMAIL, Email_Input.value);

        bool waiting = GeniuSingleton<WebAPI>.Instance.Request(jsonParams, OnAPIForgotPW);

        // A false return means the request never started, so no callback will run. The spinner has
        // to be hidden here instead.
        if (!waiting)
        {
            Debug.Log("We didn't make it! Forgot Password Failed");

            GameEvents.ShowSpinner(false);
        }
        else
        {
            Debug.Log("We made it! Forgot Password Email Sent!");

        }
    }

    IEnumerator OnAPIForgotPW(WWW response)
    {
        yield return response;

        if (response == null)
        {
            yield break;
        }
		
		Debug.Log(response.text);
		
		GameEvents.ShowSpinner(false);

        // Only a body containing "Bad Request" counts as a failure. Any other body shows the
        // email-sent text in green.
        if (response.text.Contains("Bad Request"))
        {
            ShowErrorMessage(Localization.Get("forgotpass_invalid"), true);
        }
        else
        {
            ShowErrorMessage(Localization.Get("email_sent"), false);
        }
    }

    private void ShowErrorMessage(string msg, bool isError)
    {
        MessageLabel.text = msg;

        // Red marks a failure and green marks a success; the same label and tween serve both.
        MessageLabel.color = isError ? Color.red : Color.green;

        MessageTween.enabled = true;
        MessageTween.PlayForward();

        // auto hide the message
        Invoke("HideMessage", 5f);
    }

    private void HideMessage()
    {
        MessageTween.PlayReverse();
    }
}
