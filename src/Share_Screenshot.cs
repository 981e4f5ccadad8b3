/*
 * Captures the screen to a PNG under persistentDataPath and opens the Android share sheet for it.
 * The share sheet carries the image, a subject, a message and the GooglePlayLink value. The public
 * entry point starts the capture coroutine, which waits for the frame to finish, and once the
 * capture is written hands the file path to the sharing coroutine.
 */
using UnityEngine;
using System.Collections;
using System.IO;

public class Share_Screenshot : MonoBehaviour
{

	public string GooglePlayLink;
	public Canvas canvas;

	public void takeScreenShotAndShare(){
		StartCoroutine (takeScreenshotAndSave ());
	}

	IEnumerator takeScreenshotAndSave()
	{
		string path = string.Empty;
		
		// Waits for the end of the frame so the capture holds the fully drawn frame.
		yield return new WaitForEndOfFrame();
		//create screenshot and name it temp
		Directory.CreateDirectory (Application.persistentDataPath + "/ScreenShots");
		// The file name never changes, so each capture replaces the one before.
		path = Application.persistentDataPath + "/ScreenShots/" + "temp_screenshot"+".png";	
		File.Delete(path);
		Application.CaptureScreenshot(path);
		// The capture is written later, so the share waits for the new file.
		while(!File.Exists(path)) yield return null;
		StartCoroutine(shareScreenshot(path));	
	}
	
	IEnumerator shareScreenshot(string destination)
	{
		string ShareSubject = "Share Screenshot!";
		string shareLink = "Get it for FREE!\n" + GooglePlayLink;
		string textToShare = "Check this game!";
		// Outside a device build no intent is made, so sharing does nothing in the editor.
		if (!Application.isEditor)
		{			
			//create intent and variables to edit
			AndroidJavaClass intentClass = new AndroidJavaClass("android.content.Intent");
			AndroidJavaObject intentObject = new AndroidJavaObject("android.content.Intent");
			intentObject.Call<AndroidJavaObject>("setAction", intentClass.GetStatic<string>("ACTION_SEND"));
			//create file object of our screenshot
			AndroidJavaClass uriClass = new AndroidJavaClass("android.net.Uri");
			AndroidJavaObject uriObject = uriClass.CallStatic<AndroidJavaObject> ("parse", "file://" + destination);
			//add extra image & strings to intentObject
			intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_STREAM"), uriObject);
			// The message body is the two strings joined with no separator, then the link on a new
			// line.
			intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_TEXT"), textToShare + shareLink);
			intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_SUBJECT"), ShareSubject);
			intentObject.Call<AndroidJavaObject>("setType", "image/png");
			//start the share activity from the current activity
			AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			AndroidJavaObject currentActivity = unity.GetStatic<AndroidJavaObject>("currentActivity");
			currentActivity.Call("startActivity", intentObject);
		}
		yield return null;
	}

}
