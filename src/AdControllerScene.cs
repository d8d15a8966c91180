/*
 * Keeps one persistent interstitial-ad object across scenes and uses it as the gateway for scene
 * changes. Start destroys any duplicate, marks the survivor DontDestroyOnLoad and hooks scene
 * changes so LoadingImage is hidden after every switch. The ad is created and requested once the
 * device has a network connection, and Update retries until that succeeds. Callers use ShowAd,
 * which either shows a loaded ad and lets the close handler continue, or goes straight to
 * LoadNextLevel. LoadNextLevel reads the "LevelRequested" preference and loads that scene
 * asynchronously.
 */
using GoogleMobileAds.Api;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class AdControllerScene : MonoBehaviour
{
    public string AdmobID;
    InterstitialAd interstitial;
    public GameObject LoadingImage;
    AdRequest request;
    public bool InitiatedInterstitial;
    public bool ShowingAd;
    /// <summary>
    /// Fallback scene name; LoadNextLevel overwrites it from the preference whenever the key
    /// exists.
    /// </summary>
    string LevelRequested = "Menu3d";
    // Start is called before the first frame update
    void Start()
    {

        // When this object is carried into a scene that already has its own copy, the scene's copy
        // finds two instances and removes itself, leaving the persistent one.
        if (FindObjectsOfType(GetType()).Length > 1)
        {
            DestroyImmediate(gameObject);
        }
        else
        {
            DontDestroyOnLoad(gameObject);
            ShowingAd = false;
            LoadingImage.SetActive(false);
            SceneManager.activeSceneChanged += UnityEngine_SceneManagement_SceneManager_activeSceneChanged;
            if (Application.internetReachability != NetworkReachability.NotReachable)
                InitiateInterstitial();
            else return;
        }
    }

    void InitiateInterstitial()
    {
        if (Application.internetReachability != NetworkReachability.NotReachable)
        {
            interstitial = new InterstitialAd(AdmobID);
            interstitial.OnAdClosed += HandleOnAdClosed;
            interstitial.OnAdFailedToLoad += HandleOnAdFailedToLoad;
            request = new AdRequest.Builder().Build();
            // Set only when a connection is reachable, so Update keeps calling this method until
            // the device is online.
            InitiatedInterstitial = true;
            LoadIntestitial();
        }
        else return;
    }

    public void LoadIntestitial()
    {
        if (Application.internetReachability != NetworkReachability.NotReachable)
        {
            // request is only assigned inside InitiateInterstitial, so calls made before then do
            // nothing.
            if (request != null)
            {
                interstitial.LoadAd(request);
            }
        }
        else return;
    }


    void UnityEngine_SceneManagement_SceneManager_activeSceneChanged(Scene arg0, Scene arg1)
    {
        LoadingImage.SetActive(false);
        ShowingAd = false;
    }
    public void ShowAd()
    {
        // Each branch that doesn't show the ad goes to LoadNextLevel instead: no connection, the
        // "PurchasedNoAds" key, no interstitial yet, or an ad not yet loaded.
        ShowingAd = true;
        if (Application.internetReachability != NetworkReachability.NotReachable)
        {
            if (PlayerPrefs.HasKey("PurchasedNoAds"))
            {
                LoadNextLevel();
            }
            else
            {
                if(interstitial != null)
                {
                    if (interstitial.IsLoaded())
                    {
                        interstitial.Show();
                        Debug.Log("Ad Shown");
                    }
                    else
                    {
                        LoadNextLevel();
                    }
                }
                else
                {

                    LoadNextLevel();
                }
            }
        }
        else
        {
            LoadNextLevel();
        }
    }
    void Interstitial_OnAdClosed(object sender, System.EventArgs e)
    {
        ShowingAd = false;
        LoadNextLevel();
    }
    IEnumerator FailSafe()
    {
        yield return new WaitForSeconds(20);
        LoadNextLevel();
    }

    void HandleOnAdClosed(object sender, System.EventArgs args)
    {
        Debug.Log("Ad Closed");
        LoadNextLevel();
    }

    void HandleOnAdFailedToLoad(object sender, AdFailedToLoadEventArgs e)
    {
        // A failed load is ignored; the next ShowAd finds IsLoaded false and loads the level
        // directly.
        return;
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            LoadMainMenu();
        }
        if (!InitiatedInterstitial)
        {
            if (Application.internetReachability != NetworkReachability.NotReachable)
                InitiateInterstitial();
        }
    }
    public void LoadMainMenu()
    {
        SceneManager.LoadScene("MainMenu");
    }
    public void LoadNextLevel()
    {
        SetLoading();
        ShowingAd = false;

        Debug.Log("Load Next Level");
        if (PlayerPrefs.HasKey("LevelRequested"))
        {
            LevelRequested = PlayerPrefs.GetString("LevelRequested");
            Debug.Log("Level Requested Ad 1: " + LevelRequested);
        }
        Debug.Log("Current Level Ad: " + PlayerPrefs.GetInt("CurrentLevel"));

        Debug.Log("Level Requested Ad 2: " + LevelRequested + " " + PlayerPrefs.HasKey("LevelRequested"));

        // An empty saved name also falls back to "MainMenu".
        if (!string.IsNullOrEmpty(LevelRequested))
        {
            SceneManager.LoadSceneAsync(LevelRequested);
        }
        else
        {
            SceneManager.LoadSceneAsync("MainMenu");
        }
    }

    public void SetLoading()
    {
        LoadingImage.SetActive(true);
    }
}
