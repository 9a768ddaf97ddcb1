// Stand-in for Prime31's Etcetera plugin for Android (EtceteraAndroid, EtceteraAndroidManager): native
// alerts. showAlert puts the alert on the screen: EtceteraAndroid.ShownAlert (an extra member for the
// host and tests) holds {title, message, positive button[, negative button]} until it is answered.
// EtceteraAndroid.AnswerAlert(button) (extra: the user pressing a button) takes the alert off the
// screen and raises EtceteraAndroidManager.alertButtonClickedEvent with the button's text.
using System;

public static class EtceteraAndroid
{
	// Not a Prime31 member: the alert on the screen, or null.
	public static string[] ShownAlert { get; private set; }

	// Prepares text-to-speech; the game never speaks, so there is nothing to prepare.
	public static void initTTS()
	{
	}

	public static void showAlert(string title, string message, string positiveButton)
	{
		ShownAlert = new string[] { title, message, positiveButton };
	}

	public static void showAlert(string title, string message, string positiveButton, string negativeButton)
	{
		ShownAlert = new string[] { title, message, positiveButton, negativeButton };
	}

	// Not a Prime31 member: the user presses the button with this text.
	public static void AnswerAlert(string button)
	{
		ShownAlert = null;
		EtceteraAndroidManager.RaiseAlertButtonClicked(button);
	}
}

public static class EtceteraAndroidManager
{
	public static event Action<string> alertButtonClickedEvent;

	internal static void RaiseAlertButtonClicked(string button)
	{
		if (alertButtonClickedEvent != null)
			alertButtonClickedEvent(button);
	}
}
