/*
 * An on-screen button captures the current frame as a JPEG and posts it as a multipart form with
 * level, build flavour and app abbreviation; a callback receives whether the upload succeeded.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;
using DG.Tweening;

public class ScreenCaptureAndSend : MonoBehaviour
{
    IEnumerator RecordFrame(Uri uri, int level, bool isDev, String appName, Action<bool> onComplete)
    {
        // Capturing has to wait until the frame has finished rendering.
        yield return new WaitForEndOfFrame();

        Texture2D texScreenshot = ScreenCapture.CaptureScreenshotAsTexture();
        byte[] jpgData = texScreenshot.EncodeToJPG();
        // The texture is only needed for encoding, so it is destroyed right away to free it.
        Destroy(texScreenshot);

        // ##WebRequest : Create
        WWWForm form = new WWWForm();
        form.AddField("level", level.ToString());
        form.AddField("version", isDev ? "development" : "production");
        form.AddField("app_name_abbrev", appName);
        form.AddBinaryData("screenshot", jpgData);

        using (UnityWebRequest request = UnityWebRequest.Post(uri, form))
        {
            yield return request.SendWebRequest();
            // Either failure kind reports false to the caller, and the request is disposed when
            // the using block ends.
            if (request.isNetworkError || request.isHttpError)
            {
                Debug.LogError(request.error);
                onComplete(false);
            }
            else
            {
                Debug.Log("Finished Uploading Screenshot");
                onComplete(true);
            }
        }
    }

    private void OnGUI()
    {
        if (GUI.Button(new Rect(300f, 100, 100, 100), "Capture"))
        {
            // The upload address comes from settings; level 2, the development flag and the
            // abbreviation are fixed here, and the callback only logs.
            Uri uploadUri = new Uri(Singleton<SettingValues>.Instance.ScreenshotUploadUrl);
            StartCoroutine(
                RecordFrame(uploadUri, 2, true, "blc",
                    result =>
                    {
                        Debug.Log("결과에 따라 재시도 또는 목록 따로 뒀다가 다시 보낼 수 있도록 해주세요. ");
                    })
            );
        }

    }
}
