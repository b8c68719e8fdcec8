/*
 * Keeps two multicast listener lists, one for button clicks and one for cancels, and fans out
 * promptButtonClicked and promptCancelled calls to them; with no listeners the calls do nothing.
 */
using System;
using System.Reflection;

[Obfuscation(Exclude = true, ApplyToMembers = false)]
public class NativeUtilsAndroidManager : Prime31.AbstractManager
{
	private Action<string> buttonClickedListeners;
	private Action cancelListeners;

	/// <summary>
	/// Adding the same delegate twice makes it run twice per event; each Remove takes one copy
	/// away.
	/// </summary>
	public void AddButtonClickedListener(Action<string> listener)
	{
		this.buttonClickedListeners += listener;
	}

	public void RemoveButtonClickedListener(Action<string> listener)
	{
		this.buttonClickedListeners -= listener;
	}

	public void AddCancelListener(Action listener)
	{
		this.cancelListeners += listener;
	}

	public void RemoveCancelListener(Action listener)
	{
		this.cancelListeners -= listener;
	}

	[Obfuscation(Exclude = true)]
	public void promptButtonClicked(string positiveButton)
	{
		if (this.buttonClickedListeners != null)
		{
			this.buttonClickedListeners(positiveButton);
		}
	}

	[Obfuscation(Exclude = true)]
	public void promptCancelled(string empty)
	{
		if (this.cancelListeners != null)
		{
			this.cancelListeners();
		}
	}
}
