/*
 * Plays UI and gameplay sound effects through one shared AudioSource and handles background music
 * on a second source. Awake publishes the instance in the static data field and applies the saved
 * SOUND setting from PlayerPrefs, which defaults to 1 on first run. Each effect method loads its
 * clip through its AssetBundleReference and plays it with PlayOneShot, so effects overlap rather
 * than cut each other off. ChangeSoundState mutes or unmutes the effect source and stops the music
 * when muting. PlayBackgroundMusic plays only while the state is 1.
 */
using ZallaVan;
using UnityEngine;

public class SoundController : MonoBehaviour 
{
	public static SoundController data;
	private int currentSoundState = 0;			//0 = Mute | 1 = Unmute
	public AudioSource soundSource;
	public AudioSource soundSourceBackground;

	[Space] [Header("Audio Clip References")]
	public AssetBundleReference<AudioClip> tap;
	public AssetBundleReference<AudioClip> apply;
	public AssetBundleReference<AudioClip> tilePick;
	public AssetBundleReference<AudioClip> tileDrop;
	public AssetBundleReference<AudioClip> loadTileRack;
	public AssetBundleReference<AudioClip> shuffle;
	public AssetBundleReference<AudioClip> moreOpen;
	public AssetBundleReference<AudioClip> moreClose;
	public AssetBundleReference<AudioClip> bingo;
	public AssetBundleReference<AudioClip> won;
	public AssetBundleReference<AudioClip> lossDraw;
	public AssetBundleReference<AudioClip> taskComplete;
	public AssetBundleReference<AudioClip> questComplete;
	public AssetBundleReference<AudioClip> superSwap;
	public AssetBundleReference<AudioClip> wordRadar;
	public AssetBundleReference<AudioClip> scoreMultiplier;
	public AssetBundleReference<AudioClip> boltClaim;
	public AssetBundleReference<AudioClip> alliancePowerupv1;
	public AssetBundleReference<AudioClip> alliancePowerupv2;
	public AssetBundleReference<AudioClip> buyCoins;
	public AssetBundleReference<AudioClip> rewardPowerup;
	public AssetBundleReference<AudioClip> leaderboardBooster;
	public AssetBundleReference<AudioClip> bubblePop;
	public AssetBundleReference<AudioClip> bubbleBounce;
	public AssetBundleReference<AudioClip> bubbleBurst;
	public AssetBundleReference<AudioClip> levelUpSound;

	public delegate void SoundStateChanged();

	/// <summary>
	/// Raised only when sound is switched on with state 1, never when it is muted.
	/// </summary>
	public static SoundStateChanged soundStateChanged;

	private void Awake() 
	{
		// Callers reach the controller through this static field, so it must wake before they play
		// sounds. A second instance would replace the first.
		data = this;
		CheckForDefaultSoundState();
	}

	public void playAudioClip(AudioClip audioClip)
    {
		soundSource.PlayOneShot(audioClip);
	}

	public void playTap()
	{
		soundSource.PlayOneShot(tap.GetAsset());
	}
	public void playApply()
	{
		soundSource.PlayOneShot(apply.GetAsset());
	}

	public void playTilePick()
	{
		soundSource.PlayOneShot(tilePick.GetAsset());
	}
    
	public void playTileDrop()
	{
		soundSource.PlayOneShot(tileDrop.GetAsset());
	}

	public void playLoadTileRack()
	{
		soundSource.PlayOneShot(loadTileRack.GetAsset());
	}

	public void playShuffle()
	{
		soundSource.PlayOneShot(shuffle.GetAsset());
	}

	public void playMoreOpen()
	{
		soundSource.PlayOneShot(moreOpen.GetAsset());
	}

	public void playMoreClose()
	{
		soundSource.PlayOneShot(moreClose.GetAsset());
	}

	public void playBingo()
	{
		soundSource.PlayOneShot(bingo.GetAsset());
	}

	public void playGameWon()
	{
		soundSource.PlayOneShot(won.GetAsset());
	}

	public void playGameLossDraw()
	{
		soundSource.PlayOneShot(lossDraw.GetAsset());
	}
	
	public void playtaskComplete()
	{
		//Task done sound end
		soundSource.PlayOneShot(taskComplete.GetAsset());
	}

	public void playQuestComplete()
	{
		//Quest done sound end
		soundSource.PlayOneShot(questComplete.GetAsset());
	}

	public void SuperSwap()
	{
		soundSource.PlayOneShot(superSwap.GetAsset());
	}

	public void WordRadar()
	{
		soundSource.PlayOneShot(wordRadar.GetAsset());
	}
	
	public void ScoreMultiplier()
	{
		soundSource.PlayOneShot(scoreMultiplier.GetAsset());
	}

	public void PlayBoltClaim()
	{
		soundSource.PlayOneShot(boltClaim.GetAsset());
	}

	public void AlliancePowerupV1()
	{
		soundSource.PlayOneShot(alliancePowerupv1.GetAsset());
	}

	public void AlliancePowerupV2()
	{
		soundSource.PlayOneShot(alliancePowerupv2.GetAsset());
	}

	/// <summary>
	/// On first run, SOUND = 1 is stored and saved at once, so sound starts unmuted. Later runs
	/// reuse the stored value.
	/// </summary>
	private void CheckForDefaultSoundState()
	{
		if (!PlayerPrefs.HasKey("SOUND"))
		{
			PlayerPrefs.SetInt("SOUND", 1);
			PlayerPrefs.Save();
		}

		currentSoundState = PlayerPrefs.GetInt("SOUND");        
		ChangeSoundState(currentSoundState);
	}

	/// <summary>
	/// Any value is stored, but only 0 and 1 change the sources. For example, 2 is kept, leaves
	/// mute as it was and blocks PlayBackgroundMusic. Nothing here writes PlayerPrefs.
	/// </summary>
	public void ChangeSoundState(int value)
    {
		currentSoundState = value;

		if (value == 1)
		{
			soundSource.mute = false;
			if (soundStateChanged != null)
			{
				soundStateChanged();
			}
		}
		else if (value == 0)
		{
			soundSource.mute = true;
			// Muting stops the music outright. The unmute branch does not restart it, so
			// PlayBackgroundMusic must be called again.
			StopBackgroundMusic();
		}
	}

	public void BuyCoins()
	{
		soundSource.PlayOneShot(buyCoins.GetAsset());
	}

	public void RewardPowerup()
	{
		soundSource.PlayOneShot(rewardPowerup.GetAsset());
	}

	public void PlayLeaderboardBoosterSound()
	{
		soundSource.PlayOneShot(leaderboardBooster.GetAsset());
	}

	public void PlayBubblePop()
	{
		soundSource.PlayOneShot(bubblePop.GetAsset());
	}
	public void PlayBubbleBounce()
	{
		soundSource.PlayOneShot(bubbleBounce.GetAsset());
	}
	public void PlayBubbleBurst()
	{
		soundSource.PlayOneShot(bubbleBurst.GetAsset());
	}

	/// <summary>
	/// Starts the track only if it is not already playing, so a repeat call does not restart it. It
	/// also clears any mute set by MuteBackgroundMusic.
	/// </summary>
	public void PlayBackgroundMusic()
	{
		if (currentSoundState == 1)
		{		
			if (!soundSourceBackground.isPlaying)
			{
				soundSourceBackground.Play();
			}

			soundSourceBackground.mute = false;
		}
	}

	/// <summary>
	/// Mutes without stopping, so the track keeps its position. It has no effect when nothing is
	/// playing.
	/// </summary>
	public void MuteBackgroundMusic()
    {
		if (soundSourceBackground.isPlaying)
		{
			soundSourceBackground.mute = true;
		}
	}

	public void LevelUpSoundPlay ()
    {
		soundSource.PlayOneShot(levelUpSound.GetAsset());
	}

	public void StopBackgroundMusic()
	{
		if (soundSourceBackground.isPlaying)
		{
			soundSourceBackground.Stop();
		}
	}

	/// <summary>
	/// Stops clips on the effect source only; background music is untouched.
	/// </summary>
	public void stopSounds()
	{
		soundSource.Stop();
	}
}
