/*
 * On click, checks the internet connection and raises an IAPRequestedEvent only when online; an
 * offline click does nothing here.
 */
using UnityEngine;
using UnityEngine.UI;

public class IAPDiamondButton : MonoBehaviour
{
	private Button inApp;
	
	public void Awake()
	{
		inApp = GetComponent<Button>();
		inApp.onClick.AddListener(OnInAppButtonClick);
	}
	
	public void OnInAppButtonClick()
	{
		StartCoroutine(Singleton<ConnectionManager>.Instance.CheckInternetConnection((internetConnection) => {
			if (internetConnection)
			{
				Singleton<EventManager>.Instance.Invoke(new IAPRequestedEvent());
			}
		}));
	}
}
