/*
 * Drives a train's engine audio and steam particles from its TrainController's speed each frame.
 * With PitchSpeed set, one looping clip on this object's AudioSource is re-pitched by speed.
 * Otherwise PlayEngineSound picks one of five speed-band clips, and Start calls it once.
 * Separately, the trundle source's volume follows speed, the steam emission rate and direction
 * follow the speed and its sign, and horn, brake and bell clips play as one-shots on
 * HornSoundSource. The static TrainController.Crashed flag, shared by all trains, mutes and stops
 * this output.
 */
using UnityEngine;

public class SoundManager : MonoBehaviour
{
    public AudioClip HornSound;
    public AudioSource TrainTrundleSound;
    public AudioSource HornSoundSource;

    public AudioClip IdleSound;
    public AudioClip SlowSound;
    public AudioClip MediumSound;
    public AudioClip FastSound;
    public AudioClip VeryFastSound;
    public AudioClip SuperFastSound;
    public AudioClip BellSound;
    public AudioClip BreaksSound;
    public AudioClip PitchSound;
    public ParticleSystem Steam;
    public ParticleSystem Steam2;

    public TrainController EngineController;

    public bool Muffled, PitchSpeed, SteamRotated;
    public float PitchRatio = 1.5f;

    private void Start()
    {
        if (EngineController == null)
        {
            EngineController = gameObject.GetComponentInParent<TrainController>();
        }

        if (HornSoundSource == null)
        {
            // The fallback means PlayHorn, PlayBreaks and PlayBell still have a source when no
            // separate horn source is assigned.
            HornSoundSource = TrainTrundleSound;
        }

        // In PitchSpeed mode this returns at once, and the PitchSound setup below starts the audio
        // instead.
        PlayEngineSound(EngineController.SplineCurvy.Speed, EngineController.TrainInformation.TrainInformation[EngineController.SelectedEngine].CurvyTopSpeed);

        if (PitchSpeed)
        {
            GetComponent<AudioSource>().clip = PitchSound;
            GetComponent<AudioSource>().Play();
        }
    }

    private void Update()
    {
        // Camera indices 1 and 2 hold the trundle at a fixed low volume whatever the speed.
        if (EngineController.TrainCameraIndex == 1 || EngineController.TrainCameraIndex == 2)
        {
            TrainTrundleSound.volume = 0.1f;
        }
        else
        {
            //Changing Train volume
            float steamVol = EngineController.GetSpeed() / 10;
            if (steamVol < 0) steamVol *= (-1);
            if (steamVol > 0.7f) steamVol = 0.7f;
            TrainTrundleSound.volume = steamVol;
        }

        if (TrainController.Crashed)
        {
            // The opposite train returns without touching any audio, so only the other trains mute
            // on a crash.
            if (EngineController.IsOppositeTrain)
                return;

            GetComponent<AudioSource>().volume = 0.1f;
            TrainTrundleSound.Stop();
            // Returning here skips the steam, pitch and listener updates for as long as Crashed
            // stays true.
            return;
        }
        else
        {
            //Update Steam Speed
            if (Steam != null)
            {
                float SteamMaxSpeed = EngineController.SplineCurvy.Speed;
                float TopSpeed = EngineController.TrainInformation.TrainInformation[EngineController.SelectedEngine].CurvyTopSpeed;

                if (SteamMaxSpeed < 0) SteamMaxSpeed *= (-1);
                float SteamScale = SteamMaxSpeed / TopSpeed;
                // Mathf.Lerp clamps its factor, so emission runs from 10 at rest to 100 at or
                // above top speed; speed 20 of top 40 gives 0.55, so the rate is 55.
                SteamScale = Mathf.Lerp(0.1f, 1f, SteamScale);
                Steam.emissionRate = 100 * SteamScale;

                if (Steam2 != null)
                {
                    Steam2.emissionRate = 100 * SteamScale;
                }

                Vector3 SteamRotation = new Vector3(0f, 0f, 0f);
                //Update Steam Direction
                if (EngineController.GetSpeed() < 0)
                {
                    // SteamRotated records the current facing, so each rotation is applied once
                    // when the sign of the speed changes and not every frame.
                    if (!SteamRotated)
                    {
                        SteamRotation = new Vector3(-70f, 0f, 180f);

                        Steam.transform.Rotate(SteamRotation);

                        if (Steam2 != null)
                        {
                            Steam2.transform.Rotate(SteamRotation);
                        }

                        SteamRotated = true;
                    }
                }
                else if (EngineController.GetSpeed() >= 0)
                {
                    if (SteamRotated)
                    {
                        // 290 is -70 plus 360, so the forward rotation repeats the same pitch
                        // angle as the reverse one.
                        SteamRotation = new Vector3(290f, 0f, 180f);

                        Steam.transform.Rotate(SteamRotation);

                        if (Steam2 != null)
                        {
                            Steam2.transform.Rotate(SteamRotation);
                        }

                        SteamRotated = false;
                    }
                }
            }
        }

        if (PitchSpeed)
        {
            if (EngineController.SplineCurvy.Speed == 0)
            {
                if (TrainTrundleSound != null)
                {
                    TrainTrundleSound.Stop();
                }

                // The early return keeps the idle clip from restarting on every frame while the
                // train is stopped.
                if (GetComponent<AudioSource>().clip == IdleSound)
                {
                    return;
                }

                GetComponent<AudioSource>().volume = 0.5f;
                GetComponent<AudioSource>().pitch = 1;
                GetComponent<AudioSource>().clip = IdleSound;
                GetComponent<AudioSource>().Play();
                return;
            }
            else
            {
                if (TrainTrundleSound != null)
                {
                    if (!TrainTrundleSound.isPlaying)
                    {
                        TrainTrundleSound.Play();
                    }
                }

                float Speed = EngineController.SplineCurvy.Speed;
                if (Speed < 0)
                {
                    Speed *= (-1);
                }

                float TopSpeed = EngineController.TrainInformation.TrainInformation[EngineController.SelectedEngine].CurvyTopSpeed;
                float SpeedRatio = Speed / TopSpeed;
                // The pitch runs from 0.8 at rest up to PitchRatio at top speed; with the default
                // 1.5, speed 10 of top 40 gives 0.8 + 0.7 × 0.25 = 0.975.
                SpeedRatio = Mathf.Lerp(0.8f, PitchRatio, SpeedRatio);

                GetComponent<AudioSource>().pitch = SpeedRatio;
                GetComponent<AudioSource>().volume = 1;

                // Coming back from idle, the main clip is swapped to PitchSound once; after that
                // only its pitch and volume change.
                if (GetComponent<AudioSource>().clip == IdleSound)
                {
                    GetComponent<AudioSource>().clip = PitchSound;
                    GetComponent<AudioSource>().Play();
                }
            }
        }

        // AudioListener.volume is global, so engines whose info is not marked Steam lower all game
        // audio to 0.6 when Muffled is set.
        if (Muffled && !EngineController.TrainInformation.TrainInformation[EngineController.SelectedEngine].Steam)
        {
            AudioListener.volume = 0.6f;
        }
        else
        {
            AudioListener.volume = 1;
        }
    }

    public void PlayEngineSound(float speed, float topSpeed)
    {
        if (PitchSpeed)
        {
            return;
        }

        if (!TrainController.Crashed)
        {
            GetComponent<AudioSource>().volume = 1;

            if (TrainTrundleSound != null)
            {
                if (!TrainTrundleSound.isPlaying)
                {
                    TrainTrundleSound.Play();
                }
            }
        }

        // The bands are fixed fractions of top speed. With a top speed of 100 the limits are 21,
        // 42, 63 and 84, and anything at or beyond 84 plays SuperFastSound.
        float SlowLimit = topSpeed * 0.21f;
        float MediumLimit = topSpeed * 0.42f;
        float FastLimit = topSpeed * 0.63f;
        float VeryFastLimit = topSpeed * 0.84f;

        if (speed == 0)
        {
            TrainTrundleSound.Stop();

            if (GetComponent<AudioSource>().clip == IdleSound)
            {
                return;
            }

            GetComponent<AudioSource>().clip = IdleSound;
            GetComponent<AudioSource>().Play();
        }
        else
        {
            if (TrainTrundleSound != null)
            {
                if (!TrainTrundleSound.isPlaying)
                {
                    TrainTrundleSound.Play();
                }
            }

            // Each test checks both signs, so reversing picks the same clip as going forward at
            // that speed: -30 with top speed 100 falls in the medium band.
            if (speed < SlowLimit && speed > -SlowLimit)
            {
                // Each band returns early when its clip is already loaded, so repeated calls at a
                // steady speed don't restart playback.
                if (GetComponent<AudioSource>().clip == SlowSound)
                {
                    return;
                }

                GetComponent<AudioSource>().clip = SlowSound;
                GetComponent<AudioSource>().Play();
            }
            else if (speed < MediumLimit && speed > -MediumLimit)
            {
                if (GetComponent<AudioSource>().clip == MediumSound)
                {
                    return;
                }

                GetComponent<AudioSource>().clip = MediumSound;
                GetComponent<AudioSource>().Play();
            }
            else if (speed < FastLimit && speed > -FastLimit)
            {
                if (GetComponent<AudioSource>().clip == FastSound)
                {
                    return;
                }

                GetComponent<AudioSource>().clip = FastSound;
                GetComponent<AudioSource>().Play();
            }
            else if (speed < VeryFastLimit && speed > -VeryFastLimit)
            {
                if (GetComponent<AudioSource>().clip == VeryFastSound)
                {
                    return;
                }

                GetComponent<AudioSource>().clip = VeryFastSound;
                GetComponent<AudioSource>().Play();
            }
            else
            {
                if (GetComponent<AudioSource>().clip == SuperFastSound)
                {
                    return;
                }

                GetComponent<AudioSource>().clip = SuperFastSound;
                GetComponent<AudioSource>().Play();
            }
        }
    }

    public void PlayHorn()
    {
        HornSoundSource.PlayOneShot(HornSound, 1f);
    }

    public void PlayBreaks()
    {
        HornSoundSource.PlayOneShot(BreaksSound, 0.5f);
    }

    public void PlayBell()
    {
        HornSoundSource.PlayOneShot(BellSound, 1f);
    }
}
