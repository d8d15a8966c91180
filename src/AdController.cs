/*
 * Shows one interstitial ad between scenes, then loads the scene named by the "LevelRequested"
 * preference, or "MainMenu" when none was saved. Start skips ads when the "PurchasedNoAds" key
 * exists; otherwise it requests an ad and starts a 20-second timer. Update shows the ad as soon as
 * it reports loaded. Closing the ad, a failed load or the timer each lead to LoadNextLevel, which
 * releases the ad, shows LoadingImage and changes scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using GoogleMobileAds;
using GoogleMobileAds.Api;
using UnityEngine.SceneManagement;

public class AdController : MonoBehaviour
{
    public string AdmobID;
    InterstitialAd interstitial;
    public bool ShownAd;
    /// <summary>
    /// Read once in Start; it stays null when the preference is missing, and LoadNextLevel then
    /// loads "MainMenu".
    /// </summary>
    private string LevelRequested;
    public GameObject LoadingImage;
    // Start is called before the first frame update
    void Start()
    {
        if (PlayerPrefs.HasKey("LevelRequested"))
        {
            LevelRequested = PlayerPrefs.GetString("LevelRequested");
        }
        if (PlayerPrefs.HasKey("PurchasedNoAds"))
        {
            LoadNextLevel();
        }
        else
        {
            RequestInterstitial();
            // Runs whether or not the ad loads or is shown; after 20 seconds it calls
            // LoadNextLevel.
            StartCoroutine(FailSafe());
        }
    }

    void RequestInterstitial()
    {
        interstitial = new InterstitialAd(AdmobID);
        interstitial.OnAdClosed += HandleOnAdClosed;
        interstitial.OnAdFailedToLoad += HandleOnAdFailedToLoad;
        AdRequest request = new AdRequest.Builder().Build();
        interstitial.LoadAd(request);
    }
    public void ShowAd()
    {
        interstitial.Show();
        ShownAd = true;
        Debug.Log("Ad Shown");
    }

    void Update()
    {
        // ShowAd sets ShownAd, so the ad is shown and the extra close handler attached at most
        // once per controller.
        if (!ShownAd)
        {
            if (interstitial != null)
            {
                if (interstitial.IsLoaded())
                {
                    interstitial.OnAdClosed += delegate (object sender, System.EventArgs e) {
                        LoadNextLevel();
                    };
                    ShowAd();
                }
            }
        }
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            BackToMenu();
        }
    }
    public void BackToMenu()
    {
        // Only a loaded ad is destroyed before leaving for the menu.
        if (interstitial != null)
        {
            if (interstitial.IsLoaded())
            {
                interstitial.Destroy();
            }
        }
        SceneManager.LoadScene("MainMenu");
    }
    IEnumerator FailSafe()
    {
        yield return new WaitForSeconds(20);
        LoadNextLevel();
    }

    void Interstitial_OnAdClosed(object sender, System.EventArgs e)
    {
        LoadNextLevel();
    }

    void HandleOnAdClosed(object sender, System.EventArgs args)
    {
        Debug.Log("Ad Closed");
        LoadNextLevel();
    }

    void HandleOnAdFailedToLoad(object sender, AdFailedToLoadEventArgs e)
    {
        Debug.Log("Ad Failed");
        LoadNextLevel();
    }
    public void LoadNextLevel()
    {
        Debug.Log("Load Next Level");
        if (interstitial != null)
        {
            // A shown ad is no longer loaded, but it is still released.
            if (interstitial.IsLoaded() || ShownAd)
            {
                interstitial.Destroy();
            }
        }
        SetLoading();
        if (LevelRequested != null)
        {
            Debug.Log("Level Requested: " + LevelRequested);
            SceneManager.LoadScene(LevelRequested);
        }
        else
        {
            SceneManager.LoadScene("MainMenu");
        }
    }

    public void SetLoading()
    {
        LoadingImage.SetActive(true);
    }
}
