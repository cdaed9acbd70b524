/*
 * Downloads a changelog text over HTTP, keeps it in a static singleton, then finds or creates the
 * changelog window and shows it so the window can read that text.
 */
using UnityEngine;
using System.Collections;
using ly.ui;

namespace ly
{

public class ChangelogManager
{
	public string html;
	private static ChangelogManager instance;
	
	public static ChangelogManager GetInstance()
	{
		return instance;
	}
	
	IEnumerator DownloadChangelog()
	{
		WWW www = new WWW(AssetManager.GetHttpPath("/changelog.txt"));
		yield return www;
		html = www.text;

		string windowname = "UIChangelogWindow";
		
		UIBaseWindow wb = UIManager.GetInstance().GetWindow(windowname);
		
		if(wb == null)			
		{				
			wb = UIManager.GetInstance().CreateWindow(windowname);			
		}
		if(wb != null && wb.IsShow == false)				
		{
			wb.Show();		
		}
	}
	
	public void ShowChangelogWindow()
	{
		// Borrows AssetManager's coroutine runner, since this plain class cannot start coroutines
		// itself.
		AssetManager.GetInstance().StartCoroutine(DownloadChangelog());
	}
	
	static ChangelogManager()
	{
		instance = new ChangelogManager();
	}
}
}
