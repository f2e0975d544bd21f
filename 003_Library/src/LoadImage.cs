/*
 * Resolves profile pictures for players, bots and phone contacts onto UI Image components, and
 * falls back to an uppercase initial in a text label when no picture can be shown. Pictures come
 * from several sources: an in-memory sprite cache, base64 image strings kept on disk by reference
 * id, a contact-photo text file, bundled bot sprites, or a web download that is JPEG-encoded and
 * stored back through AddImage. The queued entry points wrap the work in coroutines and push them
 * onto a queue, and a single runner drains that queue one coroutine at a time; the direct variants
 * start their download at once. AddImage and CleanupOldProfileImages set a dirty flag, and Save
 * then rewrites the two JSON files that Awake reads, after dropping entries for profiles that no
 * longer exist.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using TMPro;
using WELREREN;


public class LoadImage : MonoBehaviour
{

    /// <summary>
    /// Assigned in Awake, so it refers to the most recently awakened component. The static sprite
    /// caches below are shared by all components, while the dictionaries belong to each instance.
    /// </summary>
    public static LoadImage instance;
    /// <summary>
    /// Becomes true after LoadAllSprites copies the bot atlas into spriteMap, so bot lookups copy
    /// the atlas at most once per component.
    /// </summary>
    private bool allSpritesLoaded = false;
    /// <summary>
    /// Sprite cache checked first by LoadImageOnObject. Keys are reference ids, "na_" plus a name
    /// for unnamed downloads, atlas sprite names, or the user's sync id.
    /// </summary>
    private Dictionary<string, Sprite> spriteMap = new Dictionary<string, Sprite>();
    /// <summary>
    /// Maps a reference id to a base64 image string. Save writes it to dummyPic2.dat and
    /// InitialLoad reads it back.
    /// </summary>
    public Dictionary<string, string> imageDictionary = new Dictionary<string, string>();
    /// <summary>
    /// Maps a reference id to the profile picture id, as a decimal string, that the stored image
    /// was saved for. A mismatch with the profile's current id makes the loaders ignore the stored
    /// image.
    /// </summary>
    public Dictionary<string, string> refidProfilePicIdMap = new Dictionary<string, string>();
    /// <summary>
    /// Maps a contact key to a base64 image string read from contactPhotos.txt.
    /// CheckForContactPhoto looks it up by phone number.
    /// </summary>
    public Dictionary<string, string> imageContactDictionary = new Dictionary<string, string>();
    /// <summary>
    /// Set by AddImage and CleanupOldProfileImages and cleared by Save after writing.
    /// updateSpriteMapAndImageDictionary and removeImageForRefId leave it unchanged.
    /// </summary>
    private bool dirtyBit = false;
    /// <summary>
    /// Lets only one CoroutineQueueRunner drain the queue. A runner started while another is active
    /// exits at once and leaves its item to the active one.
    /// </summary>
    private bool executingCoroutinesAtTheMoment = false;
    /// <summary>
    /// Passed to ImageQueue. CoroutineQueueRunner runs the queued coroutines strictly one after
    /// another whatever this value is.
    /// </summary>
    private const int MAX_ACTIVE_COROUTINE_ALLOWED = 1;
    /// <summary>
    /// Becomes true once LoadContactPhotos finishes by any path, including an empty file or an
    /// exception. Contact lookups load the file lazily while it is false.
    /// </summary>
    public bool contactDictionaryLoaded = false;
    public ImageQueue obj;

    /// <summary>
    /// Static, so each solo-play asset is loaded once for all instances. A null result from the
    /// loader is also cached under its name.
    /// </summary>
    private static Dictionary<string, Sprite> soloPlaySpritesCache = new Dictionary<string, Sprite>();
   
    private Sprite fnaInviteSprite;
    private static Sprite smartBotSprite;

    /// <summary>
    /// Overwrites both caches for refid. It does not touch refidProfilePicIdMap or the dirty flag.
    /// </summary>
    public void updateSpriteMapAndImageDictionary(string refid, Sprite Sprite, string encodedImage)
    {
        spriteMap[refid] = Sprite;

        imageDictionary[refid] = encodedImage;
    }
  
    /// <summary>
    /// Removes refid from both caches if it is present. Missing keys are ignored, and the dirty
    /// flag is not set.
    /// </summary>
    public void removeImageForRefId(string refid)
    {
        if (imageDictionary.ContainsKey(refid))
        {
            imageDictionary.Remove(refid);
        }

        if (spriteMap.ContainsKey(refid))
        {
            spriteMap.Remove(refid);
        }
    }

    public Dictionary<string, string> RefidProfilePicIdMap { get { return refidProfilePicIdMap; } set { refidProfilePicIdMap = value; } }

    public Dictionary<string, string> ImageDictionary { get { return imageDictionary; } set { imageDictionary = value; } }

    /// <summary>
    /// Stores an image string under tempId together with the picture id it belongs to, so later
    /// loads can tell when the profile picture has changed. Each Remove-then-Add pair acts as an
    /// overwrite; for example, AddImage("abc", 3, data) leaves refidProfilePicIdMap["abc"] equal to
    /// "3". A null or empty id or payload is reported through PSUtil.ThrowException instead of
    /// being stored.
    /// </summary>
    public void AddImage(string tempId, int profilePicId, string byteData)
    {

        if (String.IsNullOrEmpty(tempId) || String.IsNullOrEmpty(byteData))
        {
            PSUtil.ThrowException("Error Caught while adding Image: LoadImage");
        }
        else
        {
            if (imageDictionary.ContainsKey(tempId))
            {
                imageDictionary.Remove(tempId);
            }

            imageDictionary.Add(tempId, byteData);


            if (refidProfilePicIdMap.ContainsKey(tempId))
            {
                refidProfilePicIdMap.Remove(tempId);
            }

            refidProfilePicIdMap.Add(tempId, profilePicId.ToString());

            // Tells Save that there is something to write.
            dirtyBit = true;
        }
    }
    /// <summary>
    /// Sets the instance, builds the queue and starts the file load. InitialLoad is async void, so
    /// Awake returns before the files are read, and a later successful read replaces whatever the
    /// dictionaries hold at that point.
    /// </summary>
    private void Awake()
    {
        instance = this;
        
        obj = new ImageQueue(MAX_ACTIVE_COROUTINE_ALLOWED);
        InitialLoad();
    }

    /// <summary>
    /// Tries the JSON files first. If either read or parse throws, it reads the older serialized
    /// files instead, whose picture-id map held int values. Empty or missing text leaves the
    /// current dictionary unchanged.
    /// </summary>
    private async void InitialLoad()
    {
        bool oldLoadNeeded = false;
        try
        {
            string data = await Util.LoadTextFromFileAsync("dummyPic2.dat", true);
            if (!string.IsNullOrEmpty(data))
            {
                imageDictionary = new JSONObject(data).ToDictionary();
            }

            data = await Util.LoadTextFromFileAsync("dummyPicMap2.dat", true);
            if (!string.IsNullOrEmpty(data))
            {
                refidProfilePicIdMap = new JSONObject(data).ToDictionary();
            }
        }
        catch (Exception e)
        {
            // An exception in either JSON step triggers the fallback for both maps, even if the
            // first map was already replaced.
            oldLoadNeeded = true;
        }


        if (oldLoadNeeded)
        {
            try
            {
                object obj = await Util.LoadFromFileAsync("dummyPic.dat");
                if (obj != null)
                {
                    // The cast throws if the stored object is not a Dictionary<string, string>.
                    // The catch then resets the image map to empty.
                    imageDictionary = (Dictionary<string, string>)(obj);
                }
            }
            catch (Exception e)
            {
                imageDictionary = new Dictionary<string, string>();
                PSUtil.ThrowException("failed to load image file " + e.Message);
            }

            try
            {
                object obj = await Util.LoadFromFileAsync("dummyPicMap.dat");
                if (obj != null)
                {
                    refidProfilePicIdMap = new Dictionary<string, string>();

                    // Converts int ids to the string form used everywhere else; for example, an
                    // old entry "abc" -> 7 becomes "abc" -> "7".
                    Dictionary<string, int> temp = (Dictionary<string, int>)(obj);
                    foreach (KeyValuePair<string, int> entry in temp)
                    {
                        refidProfilePicIdMap.Add(entry.Key, entry.Value.ToString());
                    }
                }
            }
            catch (Exception e)
            {
                PSUtil.ThrowException("failed to load image file " + e.Message);
            }
        }

        Debug.LogWarning("Profile picture image data loaded");
    }

    /// <summary>
    /// Mutates the given map in place and returns the same instance. Keys are collected first
    /// because removing from a Dictionary while enumerating it throws.
    /// </summary>
    private Dictionary<string, string> RemoveOldRefIds(Dictionary<string, string> currentMap)
    {
        HashSet<string> refidList = new HashSet<string>();
        foreach (var entry in currentMap)
        {
            if (!ProfileManager.CheckIfProfileExists(entry.Key))
            {
                refidList.Add(entry.Key);
            }
        }

        foreach (var refid in refidList)
        {
            currentMap.Remove(refid);
        }

        return currentMap;
    }
    /// <summary>
    /// Reads the contact file synchronously. Every path ends with contactDictionaryLoaded set to
    /// true, so the lazy callers never retry a load that failed.
    /// </summary>
    public void LoadContactPhotos()
    {
        try
        {
            string text = Util.LoadTextFromFile("contactPhotos.txt", true);
            // Every backslash is removed, and the text is trimmed, before it is tested for
            // emptiness and parsed.
            text = text.Replace("\\", "");
            text = text.Trim();
            if (!String.IsNullOrEmpty(text))
            {
                JSONObject txtObj = new JSONObject(text);
                imageContactDictionary = txtObj.ToDictionary();

                contactDictionaryLoaded = true;
            }
            else
            {
                imageContactDictionary = new Dictionary<string, string>();
                contactDictionaryLoaded = true;
            }
            Debug.LogWarning("Contact profile pictures loaded");
        }
        catch (Exception e)
        {
            Debug.LogWarning("Contact profile pictures load unsuccessful: "+e.Message);
            imageContactDictionary = new Dictionary<string, string>();
            contactDictionaryLoaded = true;
        }


    }

    /// <summary>
    /// Returns at once when nothing has changed since the last save. Before serializing, it drops
    /// entries whose profiles ProfileManager no longer knows, then writes each map to its own file.
    /// </summary>
    public void Save()
    {
        if (!dirtyBit)
            return;

        string text = "";
        try
        {
            imageDictionary = RemoveOldRefIds(imageDictionary);
            text = new JSONObject(imageDictionary).Print(false);
        }
        catch (Exception e)
        {
            PSUtil.ThrowException("Issue while converting image dictionary to string " + e.Message);
        }


        Util.WriteTextToFile("dummyPic2.dat", text);


        // Pruned by the same ProfileManager check, but independently, because its keys need not
        // match the image map's keys.
        refidProfilePicIdMap = RemoveOldRefIds(refidProfilePicIdMap);
        text = new JSONObject(refidProfilePicIdMap).Print(false);
        Util.WriteTextToFile("dummyPicMap2.dat", text);


        dirtyBit = false;
    }

    /// <summary>
    /// Copies every sprite of the bot atlas into spriteMap under its sprite name.
    /// SpriteAtlas.GetSprites returns clones whose names end in "(Clone)", which is why the bot
    /// lookups append that suffix to fbId.
    /// </summary>
    public void LoadAllSprites()
    {
        int countOfSprites = WarsAssetLoader.BotAtlas.spriteCount;
        Sprite[] sprites = new Sprite[countOfSprites];
        WarsAssetLoader.BotAtlas.GetSprites(sprites);
        for (int s = 0; s < sprites.Length; s++)
        {
            spriteMap[sprites[s].name] = sprites[s];
        }
        allSpritesLoaded = true;
    }

    /// <summary>
    /// Queued entry point: it builds the LoadImageOnObject coroutine and hands it to the queue. The
    /// picture appears when the queue reaches this request, not during this call.
    /// </summary>
    public void LoadLocalImage(Image playerImage, TMP_Text nameLetter, string refId, string fbId, string name, string fbUrl = "", string filename = null, bool save = true, int panelType = 0, GameObject panel = null, int profilePicId = 0, bool checkLocalImage = true)
    {
        IEnumerator coroutine = null;

        coroutine = LoadImageOnObject(playerImage, nameLetter, refId, fbId, name, fbUrl, filename, save, panelType, panel, profilePicId, checkLocalImage);
        ImageRunner(coroutine);
    }


    /// <summary>
    /// Enqueues first and then starts a runner. If a runner is already active, the new one exits
    /// and the active one picks up this item on its next loop pass.
    /// </summary>
    private void ImageRunner(IEnumerator coroutine)
    {
        if (coroutine == null)
        {
            return;
        }
        obj.queue.Enqueue(coroutine);
        StartCoroutine(CoroutineQueueRunner());
    }

    /// <summary>
    /// Runs queued coroutines in FIFO order, each to completion before the next one starts. The
    /// flag is raised inside the loop and cleared only when the queue is empty.
    /// </summary>
    private IEnumerator CoroutineQueueRunner()
    {
        if (executingCoroutinesAtTheMoment)
        {
            yield break;
        }

        while (obj.queue.Count > 0)
        {
            executingCoroutinesAtTheMoment = true;
            yield return StartCoroutine(obj.queue.Dequeue());
        }


        executingCoroutinesAtTheMoment = false;
    }
    /// <summary>
    /// Steps a coroutine by hand while counting it in currActive, then passes the next queued item,
    /// if any, back to ImageRunner.
    /// </summary>
    private IEnumerator RunCoroutine(IEnumerator coroutine)
    {
        obj.currActive++;

        while (coroutine.MoveNext())
        {
            yield return coroutine.Current;
        }
        obj.currActive--;
        if (obj.queue.Count > 0)
        {
            IEnumerator nextCoroutine = obj.queue.Dequeue();
            if (nextCoroutine != null)
            {

                ImageRunner(nextCoroutine);
            }

        }

    }

    /// <summary>
    /// Downloads a 200x200 picture for fbid from the Facebook Graph picture endpoint and applies
    /// it. The result is not cached. On failure the image is hidden and the initial, or "W" when
    /// there is no name, is shown.
    /// </summary>
    public IEnumerator LoadImageFromFB(Image playerImage, string fbid, TMP_Text nameLetter, string name)
    {
        if (playerImage == null || nameLetter == null)
        {
            yield break;
        }

        using (UnityWebRequest www = UnityWebRequestTexture.GetTexture("https://graph.facebook.com/" + fbid + "/picture?type=large&height=200&width=200&user_access_token=" + UserWrapper.FbAccessToken))
        {

            yield return www.SendWebRequest();


            // Logs the request URL without its query string, together with the result, whether or
            // not the request succeeded.
            Debug.LogError("LoadImage: " + www.url.Split('?')[0] + " : " + www.result + "\n");
            if (www.result != UnityWebRequest.Result.Success)
            {
                Debug.LogError("Issue while downloading image from fb for fbid " + fbid + ":" + www.error);
                playerImage.gameObject.SetActive(false);
                nameLetter.gameObject.SetActive(true);
                if (!string.IsNullOrEmpty(name) && name.Length > 0)
                {
                    nameLetter.text = name[0].ToString().ToUpper();
                }
                else
                {
                    nameLetter.text = "W";
                }
            }
            else
            {
                if (playerImage != null)
                {
                    playerImage.gameObject.SetActive(true);
                    // The letter is hidden only when the image's parent has more than one child.
                    // If the image is the only child, the letter object stays active.
                    if (playerImage.transform.parent.childCount > 1)
                        nameLetter.gameObject.SetActive(false);
                    if (playerImage.gameObject.activeSelf)
                    {
                        Texture2D tex = ((DownloadHandlerTexture)www.downloadHandler).texture;

                        playerImage.sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
                    }
                }
            }
        }


    }

    /// <summary>
    /// Picks the source in priority order. A positive profilePicId uses the URL Util builds for the
    /// stored picture. An fbUrl with an empty fbId uses fbUrl. A refId of "na" uses fbUrl or
    /// nothing. Anything else uses the Graph endpoint for fbId.
    /// </summary>
    private IEnumerator LoadUrlImage(Image playerImage, Text nameLetter, string refId, string fbId, string tempId, string name, string fbUrl = "", int profilePicId = 0, int panelType = 0, GameObject panel = null)
    {
        if (playerImage == null || nameLetter == null)
        {
            yield break;
        }

        String s3Url = "";
        // When there is no fbId, no picture id and no fbUrl, no request is made and the caller's
        // current display is left as it is.
        if (fbId == "" && profilePicId == 0)
        {
            if (String.IsNullOrEmpty(fbUrl))
            {
                yield break;
            }
        }

        if (profilePicId > 0)
        {
            var fileName = Util.getProfilePicFileName(refId, profilePicId);
            s3Url = Util.getWordWarsImageUrl(fileName);
        }

        UnityWebRequest www;
        if (s3Url != "")
        {
            www = UnityWebRequestTexture.GetTexture(s3Url);
        }
        else if (fbUrl != "" && fbId == "")
        {
            www = UnityWebRequestTexture.GetTexture(fbUrl);
        }
        else if (refId.Equals("na"))
        {
            if (!String.IsNullOrEmpty(fbUrl))
            {
                www = UnityWebRequestTexture.GetTexture(fbUrl);
            }
            else
            {
                yield break;
            }
        }
        else
        {
            www = UnityWebRequestTexture.GetTexture("https://graph.facebook.com/" + fbId + "/picture?type=large&height=200&width=200&user_access_token=" + UserWrapper.FbAccessToken);
        }

        using (www)
        {

            yield return www.SendWebRequest();

            Debug.LogError(("LoadImage: " + www.url.Split('?')[0] + " : " + www.result + "\n"));

            if (www.result != UnityWebRequest.Result.Success && playerImage != null)
            {

                Debug.LogError("Issue while downloading image from url :" + www.url.Split('?')[0] + " " + www.error);
                playerImage.gameObject.SetActive(false);
                nameLetter.gameObject.SetActive(true);
                if (!string.IsNullOrEmpty(name) && name.Length > 0)
                {
                    nameLetter.text = name[0].ToString().ToUpper();
                }
                else
                {
                    nameLetter.text = "W";
                }
            }
            else
            {
                if (playerImage != null)
                {
                    bool loadImageToObject = false;
                    // The downloaded picture is shown only if the panel's current player still
                    // matches refId when the download ends. For example, a FRIEND_LIST_PANEL whose
                    // refId has changed to another player keeps its current picture. Panel types
                    // not listed here always receive the picture.
                    switch (panelType)
                    {
                        case (int)PanelType.BASIC_GAME:
                            BasicMovePanel bm = panel.GetComponent<BasicMovePanel>();
                            if (bm != null && refId.Equals(bm.selfGame.GetOpponentRefId()))
                            {
                                loadImageToObject = true;
                            }
                            break;
                        case (int)PanelType.BEST_MATCH_NEW:
                            BestMatchPanel bem = panel.GetComponent<BestMatchPanel>();
                            if (bem != null && refId.Equals(bem.Info.RefId))
                            {
                                loadImageToObject = true;
                            }
                            break;
                        case (int)PanelType.FRIEND_LIST_PANEL:
                            FriendPanel ffp = panel.GetComponent<FriendPanel>();
                            if (ffp != null && refId.Equals(ffp.refId))
                            {
                                loadImageToObject = true;
                            }
                            break;
                        case (int)PanelType.BEST_MATCH_RECYCLER:
                            BestMatchRecyclerElement bmp = panel.GetComponent<BestMatchRecyclerElement>();
                            if (bmp != null && refId.Equals(bmp.rid))
                            {
                                loadImageToObject = true;
                            }
                            break;
                        case (int)PanelType.PROFILE_CARD:
                            ProfileCard pc = panel.GetComponent<ProfileCard>();
                            if (pc != null && refId.Equals(pc.playerObj.RefId))
                            {
                                loadImageToObject = true;
                            }
                            break;
                        default:
                            loadImageToObject = true;
                            break;
                    }


                    // The texture is encoded and stored even when the panel no longer matches, so
                    // a later load can find it in imageDictionary without downloading.
                    Texture2D tex = ((DownloadHandlerTexture)www.downloadHandler).texture;

                    if (loadImageToObject)
                    {
                        playerImage.gameObject.SetActive(true);
                        if (playerImage.transform.parent.childCount > 1)
                            nameLetter.gameObject.SetActive(false);
                        if (playerImage.gameObject.activeSelf)
                        {
                            playerImage.sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
                            spriteMap[tempId] = playerImage.sprite;
                            playerImage.sprite.name = name + ":" + refId;
                        }
                    }

                    byte[] bytes;
                    string byteData;
                    bytes = tex.EncodeToJPG();
                    byteData = Convert.ToBase64String(bytes);
                    // An empty tempId skips storing. LoadUserPhotoDirectly passes "", so its
                    // downloads are never persisted.
                    if (tempId != "")

                    {
                        if (tempId.Equals("na"))
                        {
                            // Ids of "na" are stored as "na_" plus the name, so unnamed players
                            // with different names get separate entries.
                            tempId = tempId + "_" + name;
                        }
                        AddImage(tempId, profilePicId, byteData);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Same source choice and panel check as LoadUrlImage, for TMP_Text labels. The result handling
    /// is wrapped in a try, so an exception there is logged instead of ending the coroutine with an
    /// error.
    /// </summary>
    private IEnumerator LoadUrlImage2(Image playerImage, TMP_Text nameLetter, string refId, string fbId, string tempId, string name, string fbUrl = "", int profilePicId = 0, int panelType = 0, GameObject panel = null)
    {
        if (playerImage == null || nameLetter == null)
        {
            yield break;
        }

        if (fbId == "" && profilePicId == 0)
        {
            if (String.IsNullOrEmpty(fbUrl))
            {
                yield break;
            }
        }

        String s3Url = "";
        if (profilePicId > 0)
        {
            var fileName = Util.getProfilePicFileName(refId, profilePicId);
            s3Url = Util.getWordWarsImageUrl(fileName);
        }

        UnityWebRequest www;
        if (s3Url != "")
        {
            www = UnityWebRequestTexture.GetTexture(s3Url);
        }
        else if (fbUrl != "" && fbId == "")
        {
            www = UnityWebRequestTexture.GetTexture(fbUrl);
        }
        else if (refId.Equals("na"))
        {
            if (!String.IsNullOrEmpty(fbUrl))
            {
                www = UnityWebRequestTexture.GetTexture(fbUrl);
            }
            else
            {
                yield break;
            }
        }
        else
        {
            www = UnityWebRequestTexture.GetTexture("https://graph.facebook.com/" + fbId + "/picture?type=large&height=200&width=200&user_access_token=" + UserWrapper.FbAccessToken);
        }

        using (www)
        {

            yield return www.SendWebRequest();

            try
            {

                if (www.result != UnityWebRequest.Result.Success && playerImage != null)
                {

                    Debug.LogError("Issue while downloading image from url :" + www.url.Split('?')[0] + " " + www.error);
                    playerImage.gameObject.SetActive(false);
                    nameLetter.gameObject.SetActive(true);
                    if (!string.IsNullOrEmpty(name) && name.Length > 0)
                    {
                        nameLetter.text = name[0].ToString().ToUpper();
                    }
                    else
                    {
                        nameLetter.text = "W";
                    }
                }
                else
                {
                    if (playerImage != null)
                    {
                        bool loadImageToObject = false;
                        switch (panelType)
                        {
                            case (int)PanelType.BASIC_GAME:
                                BasicMovePanel bm = panel.GetComponent<BasicMovePanel>();
                                if (bm != null && refId.Equals(bm.selfGame.GetOpponentRefId()))
                                {
                                    loadImageToObject = true;
                                }
                                break;
                            case (int)PanelType.BEST_MATCH_NEW:
                                BestMatchPanel bem = panel.GetComponent<BestMatchPanel>();
                                if (bem != null && refId.Equals(bem.Info.RefId))
                                {
                                    loadImageToObject = true;
                                }
                                break;
                            case (int)PanelType.FRIEND_LIST_PANEL:
                                FriendPanel ffp = panel.GetComponent<FriendPanel>();
                                if (ffp != null && refId.Equals(ffp.refId))
                                {
                                    loadImageToObject = true;
                                }
                                break;
                            case (int)PanelType.BEST_MATCH_RECYCLER:
                                BestMatchRecyclerElement bmp = panel.GetComponent<BestMatchRecyclerElement>();
                                if (bmp != null && refId.Equals(bmp.rid))
                                {
                                    loadImageToObject = true;
                                }
                                break;
                            case (int)PanelType.PROFILE_CARD:
                                ProfileCard pc = panel.GetComponent<ProfileCard>();
                                if (pc != null && refId.Equals(pc.playerObj.RefId))
                                {
                                    loadImageToObject = true;
                                }
                                break;
                            default:
                                loadImageToObject = true;
                                break;
                        }

                        Texture2D newTex = ((DownloadHandlerTexture)www.downloadHandler).texture;

                        if (loadImageToObject)
                        {
                            playerImage.gameObject.SetActive(true);
                            if (playerImage.transform.parent.childCount > 1)
                                nameLetter.gameObject.SetActive(false);
                            if (playerImage.gameObject.activeSelf)
                            {
                                playerImage.sprite = Sprite.Create(newTex, new Rect(0, 0, newTex.width, newTex.height), new Vector2(0.5f, 0.5f));
                                // Uses the same "na_"+name key that AddImage receives below, so
                                // the sprite cache and the disk map agree.
                                spriteMap[tempId.Equals("na") ? tempId + "_" + name : tempId] = playerImage.sprite;
                                playerImage.sprite.name = name + ":" + refId;
                            }
                        }

                        byte[] bytes;
                        string byteData;
                        bytes = newTex.EncodeToJPG();
                        byteData = Convert.ToBase64String(bytes);
                        if (tempId != "")

                        {
                            if (tempId.Equals("na"))
                            {
                                tempId = tempId + "_" + name;
                            }
                            AddImage(tempId, profilePicId, byteData);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Debug.LogException(new System.Exception("error while loading texture to image in LoadImageOnObject " + e.Message));
            }


        }
    }


    /// <summary>
    /// Tries sources in order: the sprite cache, the user's own local file, the bot sprites, the
    /// invite sprite for "fna", the contact file for "cna", and then the stored base64 image while
    /// its picture id is current. If none of these applies, LoadUrlImage2 runs inside this
    /// coroutine, so the queue waits for the download.
    /// </summary>
    private IEnumerator LoadImageOnObject(Image playerImage, TMP_Text nameLetter, string refId, string fbId, string name, string fbUrl = "", string filename = null, bool save = true, int panelType = 0, GameObject panel = null, int profilePicId = 0, bool checkLocalImage = true)
    {
        if (playerImage == null || nameLetter == null)
        {
            yield break;
        }

        // Tints the avatar's parent frame: the "%BOT%" id gets palette index 8 and every other id
        // gets index 4, and OnThemedSetup then applies the change.
        GameObject parent = playerImage.transform.parent.gameObject;
        if (parent != null)
        {
            WELRERENImage parentImage = parent.GetComponent<WELRERENImage>();
            if (parentImage != null)
            {
                if (refId == "%BOT%")
                {
                    parentImage.themedColor = new WELRERENColorInPalette(WELRERENColorType.Supporting, WELRERENIndexInPalette._8);
                }
                else
                {
                    parentImage.themedColor = new WELRERENColorInPalette(WELRERENColorType.Supporting, WELRERENIndexInPalette._4);
                }
                parentImage.OnThemedSetup();
            }
        }
        

        Dictionary<string, string> dict = imageDictionary;
        // The initial is shown and the image hidden up front. Any branch below that finds no
        // picture simply leaves this state.
        LoadFirstLetterForContactGame(nameLetter, name);

        nameLetter.gameObject.SetActive(true);
        playerImage.gameObject.SetActive(false);

        // On a cache hit, the letter is hidden without the childCount check the later branches
        // use.
        if (spriteMap.ContainsKey(refId))
        {
            playerImage.sprite = spriteMap[refId];
            playerImage.gameObject.SetActive(true);
            if (nameLetter != null)
            {
                nameLetter.gameObject.SetActive(false);
            }
            yield break;
        }

        //We have to only attempt loading our own picture from filename
        if (refId == UserWrapper.SyncId && checkLocalImage)
        {
            // Without an explicit file, the saved local profile picture path is used.
            if (string.IsNullOrEmpty(filename))
            {
                filename = Game.LocalProfilePicPath;
            }

            if (!string.IsNullOrEmpty(filename))
            {
                Texture2D tex = Util.LoadImageFromFile(filename, false);
                // If the file cannot be loaded, the method ends with the initial showing; it does
                // not fall through to a download.
                if (tex == null)
                {
                    yield break;
                }
                Sprite spriteObj = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f)); ;
                // With save false the sprite is not cached, so the next call reads the file again.
                if (save)
                {
                    spriteMap[UserWrapper.SyncId] = spriteObj;
                }
                playerImage.sprite = spriteObj;

                playerImage.sprite.name = name + ":" + refId;
                playerImage.gameObject.SetActive(true);
                nameLetter.gameObject.SetActive(false);
                //no need to save the image as we already save the file locally and load the image from 
                yield break;
            }
        }



        // Bot ids are handled here. "%BOT%" shows the smart bot sprite, or the white variant when
        // the name is exactly "Smart Bot White". Ids containing "%SOLOPLAY%" load the asset named
        // by fbId through the static cache. "%D0FTUEBOT%" loads the fbId asset on every call and
        // resets the parent scale. Any other bot id is looked up in the atlas.
        if (FriendsDataManager.CheckIfFriendBot(refId))
        {
            if (refId == "%BOT%")
            {
                if (name != "Smart Bot White")
                {
                    // loading smartbot image
                    if (smartBotSprite == null)
                    {
                        LoadSmartBotSprite();
                    }
                    playerImage.sprite = smartBotSprite;
                }
                else
                {
                    //loading white smartbot image
                    playerImage.sprite = LoadWhiteSmartBotSprite();
                }
                playerImage.gameObject.SetActive(true);
                if (playerImage.transform.parent.childCount > 1)
                {
                    nameLetter.gameObject.SetActive(false);
                }
            }
            else if (refId.Contains("%SOLOPLAY%"))
            {
                playerImage.sprite = GetSoloPlayImage(fbId);
                playerImage.gameObject.SetActive(true);
                if (playerImage.transform.parent.childCount > 1)
                {
                    nameLetter.gameObject.SetActive(false);
                }
            }
            else if (refId.Equals("%D0FTUEBOT%"))
            {
                playerImage.sprite = LoadD0FtueBotSprite(fbId);
                playerImage.transform.parent.localScale = Vector3.one;
                playerImage.gameObject.SetActive(true);
                if (playerImage.transform.parent.childCount > 1)
                {
                    nameLetter.gameObject.SetActive(false);
                }
            }
            else
            {
                if (!allSpritesLoaded)
                {
                    LoadAllSprites();
                }

                // For example, "botProfiles/abc" becomes "abc(Clone)", the name the atlas copy
                // carries in spriteMap. If no sprite has that name, the initial stays visible.
                if (fbId.IndexOf("botProfiles") >= 0)
                {
                    fbId = fbId.Replace("botProfiles/", "");
                    fbId += "(Clone)";
                }

                if (spriteMap.ContainsKey(fbId))
                {
                    playerImage.sprite = spriteMap[fbId];
                    playerImage.gameObject.SetActive(true);
                    if (playerImage.transform.parent.childCount > 1)
                        nameLetter.gameObject.SetActive(false);
                }
            }
        }
        else if (refId.Equals("fna"))
        {
            playerImage.gameObject.SetActive(true);
            if (playerImage.transform.parent.childCount > 1)
                nameLetter.gameObject.SetActive(false);
            // The invite sprite is loaded once per component. Below, it is shrunk to 0.9 and both
            // offsets are shifted down by 14 units.
            if (fnaInviteSprite == null)
            {
                fnaInviteSprite = (Sprite)WarsAssetLoader.LoadAsset(fnaInviteSprite, AssetLoader.AssetTypes.ASSET_TYPE_THEMED_ELEMENT, "animalsAwakeDeco", null);
            }
            playerImage.sprite = fnaInviteSprite;
            playerImage.transform.localScale = new Vector3(0.9f, 0.9f, 1);
            playerImage.GetComponent<RectTransform>().offsetMax = new Vector2(0, -14);
            playerImage.GetComponent<RectTransform>().offsetMin = new Vector2(0, -14);
        }
        else if (refId.Equals("cna"))
        {

            // For "cna", fbId is the key into the contact photo map.
            CheckAndLoadPhotoFromContactFile(fbId, playerImage, nameLetter, name);
        }
        else
        {
            // When the caller passes 0, the current picture id is taken from the cached profile
            // data, if there is any.
            if (profilePicId == 0)
            {
                ProfileData pd = ProfileManager.GetProfileData(refId, false);
                if (pd != null)
                {
                    profilePicId = pd.ProfilePicId;
                }
            }

            string tempId = "";
            if (!string.IsNullOrEmpty(refId))
            {
                tempId = refId;
            }
            else
            {
                tempId = fbId;
            }

            string newId = tempId;

            // The stored image is rejected only when both ids are known and differ. For example, a
            // map value of "3" against a profile id of 4 forces a download, while a profile id of
            // 0 or a missing map entry keeps the disk copy.
            bool canLoadFromDisk = true;
            if (profilePicId > 0)
            {
                if (refidProfilePicIdMap.ContainsKey(refId))
                {
                    if (Convert.ToInt32(refidProfilePicIdMap[refId]) != profilePicId)
                    {
                        canLoadFromDisk = false;
                    }
                }

            }
            IEnumerator loadUrlCoroutine = null;
            bool useLoadUrlCoroutine = false;
            try
            {
                // The non-short-circuit & evaluates both sides; both are plain reads, so the
                // result is the same as with &&.
                if (dict.ContainsKey(newId) & canLoadFromDisk)
                {

                    tempId = newId;
                    byte[] bytes;
                    bytes = System.Convert.FromBase64String(dict[tempId]);

                    // LoadImage resizes this 128x128 texture to the decoded image's size.
                    Texture2D tex = new Texture2D(128, 128, TextureFormat.RGBA32, false);
                    tex.LoadImage(bytes);

                    Sprite spriteObj;
                    // A cached sprite is preferred over the texture that was just decoded, and
                    // that texture is then left unused.
                    if (spriteMap.ContainsKey(tempId))
                    {
                        spriteObj = spriteMap[tempId];
                    }
                    else
                    {
                        spriteObj = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
                        spriteMap[tempId] = spriteObj;
                    }

                    playerImage.sprite = spriteObj;

                    playerImage.sprite.name = name + ":" + refId;
                    playerImage.gameObject.SetActive(true);
                    nameLetter.gameObject.SetActive(false);


                }
                else if (!(String.IsNullOrEmpty(fbId) && profilePicId <= 0) || !String.IsNullOrEmpty(fbUrl))
                {
                    loadUrlCoroutine = LoadUrlImage2(playerImage, nameLetter, refId, fbId, tempId, name, fbUrl, profilePicId, panelType, panel);
                    useLoadUrlCoroutine = true;
                }
            }
            catch (Exception e)
            {
                Debug.LogException(new Exception("error while loading texture to image in LoadImageOnObject " + e.Message));

            }
            // The download coroutine is started outside the try because C# does not allow yield
            // return inside a try block that has a catch.
            if (useLoadUrlCoroutine)
            {
                yield return StartCoroutine(loadUrlCoroutine);
            }

        }
    }

    /// <summary>
    /// Queued contact lookup for Text labels. The TMP_Text overload below differs only in the label
    /// type.
    /// </summary>
    public void LoadLocalContactImage(Image playerImage, Text nameLetter, string refId, string fbId, string name)
    {
        IEnumerator coroutine = null;

        coroutine = LoadContactImageOnObject(playerImage, nameLetter, refId, fbId, name);
        ImageRunner(coroutine);
    }

    public void LoadLocalContactImage(Image playerImage, TMP_Text nameLetter, string refId, string fbId, string name)
    {
        IEnumerator coroutine = null;

        coroutine = LoadContactImageOnObject2(playerImage, nameLetter, refId, fbId, name);
        ImageRunner(coroutine);
    }

    /// <summary>
    /// Makes sure the contact file is loaded, sets the initial, and then shows the contact photo
    /// keyed by fbId if there is one. It yields once so that it fits the queue.
    /// </summary>
    public IEnumerator LoadContactImageOnObject(Image playerImage, Text nameLetter, string refId, string fbId, string name)
    {
        if (playerImage == null || nameLetter == null)
        {
            yield break;
        }
        Dictionary<string, string> dict = imageContactDictionary;
        if (!contactDictionaryLoaded)
        {
            LoadContactPhotos();
        }
        LoadFirstLetterForContactGame(nameLetter, name);

        nameLetter.gameObject.SetActive(true);
        playerImage.gameObject.SetActive(false);

        CheckAndLoadPhotoFromContactFile(fbId, playerImage, nameLetter, name);
        yield return null;
    }

    public IEnumerator LoadContactImageOnObject2(Image playerImage, TMP_Text nameLetter, string refId, string fbId, string name)
    {
        if (playerImage == null || nameLetter == null)
        {
            yield break;
        }

        Dictionary<string, string> dict = imageContactDictionary;
        if (!contactDictionaryLoaded)
        {
            LoadContactPhotos();
        }
        LoadFirstLetterForContactGame(nameLetter, name);

        nameLetter.gameObject.SetActive(true);
        playerImage.gameObject.SetActive(false);

        CheckAndLoadPhotoFromContactFile(fbId, playerImage, nameLetter, name);
        yield return null;
    }



    /// <summary>
    /// Decodes the contact image and shows it, then copies it into imageDictionary through AddImage
    /// with picture id 0, which sets the dirty flag so Save persists it. A bad base64 string or
    /// decode error leaves the initial visible.
    /// </summary>
    private void CheckAndLoadPhotoFromContactFile(string fbId, Image playerImage, Text nameLetter, string name)
    {
        if (playerImage == null || nameLetter == null)
        {
            return;
        }

        if (!contactDictionaryLoaded)
        {
            LoadContactPhotos();
        }

        if (imageContactDictionary.ContainsKey(fbId))
        {
            Sprite spriteObj = null;
            string img = imageContactDictionary[fbId];
            try
            {
                byte[] bytes;
                bytes = System.Convert.FromBase64String(img);

                Texture2D tex = new Texture2D(128, 128, TextureFormat.RGBA32, false);
                tex.LoadImage(bytes);

                spriteObj = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
                playerImage.sprite = spriteObj;

                playerImage.sprite.name = name + ":" + fbId;
                playerImage.gameObject.SetActive(true);
                nameLetter.gameObject.SetActive(false);
                AddImage(fbId, 0, img);
            }
            catch (Exception e)
            {
                Debug.LogError("Issue while parsing image from contacts file" + e.Message);
                playerImage.gameObject.SetActive(false);
                nameLetter.gameObject.SetActive(true);
            }
        }
    }
    /// <summary>
    /// Same as the Text overload above, for TMP_Text labels.
    /// </summary>
    private void CheckAndLoadPhotoFromContactFile(string fbId, Image playerImage, TMP_Text nameLetter, string name)
    {
        if (playerImage == null || nameLetter == null)
        {
            return;
        }

        if (!contactDictionaryLoaded)
        {
            LoadContactPhotos();
        }

        if (imageContactDictionary.ContainsKey(fbId))
        {
            Sprite spriteObj = null;
            string img = imageContactDictionary[fbId];
            try
            {
                byte[] bytes;
                bytes = System.Convert.FromBase64String(img);

                Texture2D tex = new Texture2D(128, 128, TextureFormat.RGBA32, false);
                tex.LoadImage(bytes);

                spriteObj = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
                playerImage.sprite = spriteObj;

                playerImage.sprite.name = name + ":" + fbId;
                playerImage.gameObject.SetActive(true);
                nameLetter.gameObject.SetActive(false);
                AddImage(fbId, 0, img);
            }
            catch (Exception e)
            {
                Debug.LogError("Issue while parsing image from contacts file" + e.Message);
                playerImage.gameObject.SetActive(false);
                nameLetter.gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Picks the initial shown when there is no picture. If Util.hasAlphabets is true, the first
    /// character is uppercased even when it is not a letter, so "9 Lives" gives "9". A non-empty
    /// name without letters, such as "42", gives "#", and a null or empty name gives "W".
    /// </summary>
    private void LoadFirstLetterForContactGame(Text nameLetter, string name)
    {
        if (nameLetter == null)
        {
            return;
        }
        if (!string.IsNullOrEmpty(name) && name.Length > 0 && Util.hasAlphabets(name))
        {
            nameLetter.text = name[0].ToString().ToUpper();
        }
        else if (!string.IsNullOrEmpty(name) && !Util.hasAlphabets(name))
        {
            nameLetter.text = "#";
        }
        else
        {
            nameLetter.text = "W";
        }
    }
    /// <summary>
    /// Same rules as the Text overload above.
    /// </summary>
    private void LoadFirstLetterForContactGame(TMP_Text nameLetter, string name)
    {
        if (nameLetter == null)
        {
            return;
        }
        if (!string.IsNullOrEmpty(name) && name.Length > 0 && Util.hasAlphabets(name))
        {
            nameLetter.text = name[0].ToString().ToUpper();
        }
        else if (!string.IsNullOrEmpty(name) && !Util.hasAlphabets(name))
        {
            nameLetter.text = "#";
        }
        else
        {
            nameLetter.text = "W";
        }
    }



    /// <summary>
    /// Synchronous variant that bypasses the queue and never reads the sprite cache. It uses the
    /// stored image while its picture id is current, then the bot atlas, and otherwise starts a
    /// download at once with an empty tempId, so the download is not persisted.
    /// </summary>
    public void LoadUserPhotoDirectly(Image playerImage, Text nameLetter, string refId, string fbId, string name)
    {
        if (playerImage == null || nameLetter == null)
        {
            return;
        }

        if (!string.IsNullOrEmpty(name) && name.Length > 0)
        {
            nameLetter.text = name[0].ToString().ToUpper();
        }
        else
        {
            nameLetter.text = "W";
        }

        nameLetter.gameObject.SetActive(true);
        playerImage.gameObject.SetActive(false);


        int profilePicId = 0;
        ProfileData pd = ProfileManager.GetProfileData(refId, false);
        if (pd != null)
        {
            profilePicId = pd.ProfilePicId;
        }

        bool canLoadFromDisk = true;
        if (profilePicId > 0)
        {
            if (refidProfilePicIdMap.ContainsKey(refId))
            {
                if (Convert.ToInt32(refidProfilePicIdMap[refId]) != profilePicId)
                {
                    canLoadFromDisk = false;
                }
            }

        }

        if (imageDictionary.ContainsKey(refId) & canLoadFromDisk)
        {

            Sprite spriteObj = null;
            string tempId = imageDictionary[refId];
            byte[] bytes;
            bytes = System.Convert.FromBase64String(tempId);

            Texture2D tex = new Texture2D(128, 128, TextureFormat.RGBA32, false);
            tex.LoadImage(bytes);

            spriteObj = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));

            playerImage.sprite = spriteObj;

            playerImage.sprite.name = name + ":" + refId;
            playerImage.gameObject.SetActive(true);
            nameLetter.gameObject.SetActive(false);
        }
        else if (FriendsDataManager.CheckIfFriendBot(refId))
        {
            if (!allSpritesLoaded)
            {
                LoadAllSprites();
            }

            if (fbId.IndexOf("botProfiles") >= 0)
            {
                fbId = fbId.Replace("botProfiles/", "");
                fbId += "(Clone)";
            }

            if (spriteMap.ContainsKey(fbId))
            {
                playerImage.sprite = spriteMap[fbId];
                playerImage.gameObject.SetActive(true);
                if (playerImage.transform.parent.childCount > 1)
                    nameLetter.gameObject.SetActive(false);
            }
        }
        else
        {
            StartCoroutine(LoadUrlImage(playerImage, nameLetter, refId, fbId, "", name, "", profilePicId));
        }
    }

    /// <summary>
    /// TMP_Text counterpart of the method above, whose download goes through LoadUrlImage2.
    /// </summary>
    public void LoadUserPhotoDirectly(Image playerImage, TMP_Text nameLetter, string refId, string fbId, string name)
    {
        if (playerImage == null || nameLetter == null)
        {
            return;
        }

        if (!string.IsNullOrEmpty(name) && name.Length > 0)
        {
            nameLetter.text = name[0].ToString().ToUpper();
        }
        else
        {
            nameLetter.text = "W";
        }

        nameLetter.gameObject.SetActive(true);
        playerImage.gameObject.SetActive(false);


        int profilePicId = 0;
        ProfileData pd = ProfileManager.GetProfileData(refId, false);
        if (pd != null)
        {
            profilePicId = pd.ProfilePicId;
        }

        bool canLoadFromDisk = true;
        if (profilePicId > 0)
        {
            if (refidProfilePicIdMap.ContainsKey(refId))
            {
                if (Convert.ToInt32(refidProfilePicIdMap[refId]) != profilePicId)
                {
                    canLoadFromDisk = false;
                }
            }

        }

        if (imageDictionary.ContainsKey(refId) & canLoadFromDisk)
        {

            Sprite spriteObj = null;
            string tempId = imageDictionary[refId];
            byte[] bytes;
            bytes = System.Convert.FromBase64String(tempId);

            Texture2D tex = new Texture2D(128, 128, TextureFormat.RGBA32, false);
            tex.LoadImage(bytes);

            spriteObj = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));

            playerImage.sprite = spriteObj;

            playerImage.sprite.name = name + ":" + refId;
            playerImage.gameObject.SetActive(true);
            nameLetter.gameObject.SetActive(false);
        }
        else if (FriendsDataManager.CheckIfFriendBot(refId))
        {
            if (!allSpritesLoaded)
            {
                LoadAllSprites();
            }

            if (fbId.IndexOf("botProfiles") >= 0)
            {
                fbId = fbId.Replace("botProfiles/", "");
                fbId += "(Clone)";
            }

            if (spriteMap.ContainsKey(fbId))
            {
                playerImage.sprite = spriteMap[fbId];
                playerImage.gameObject.SetActive(true);
                if (playerImage.transform.parent.childCount > 1)
                    nameLetter.gameObject.SetActive(false);
            }
        }
        else
        {
            StartCoroutine(LoadUrlImage2(playerImage, nameLetter, refId, fbId, "", name, "", profilePicId));
        }

    }

    /// <summary>
    /// Loads the contact file lazily, then reports whether a photo exists for the number. It also
    /// returns false after a failed load, because the map is then empty.
    /// </summary>
    public bool CheckForContactPhoto(string phoneNumber)
    {
        if (!contactDictionaryLoaded)
        {
            LoadContactPhotos();
        }
        if (imageContactDictionary.ContainsKey(phoneNumber))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Removes the ids from both persisted maps but not from spriteMap, so sprites already cached
    /// still display this session. The dirty flag is set only for a non-empty list.
    /// </summary>
    public void CleanupOldProfileImages(List<string> refidList)
    {
        foreach (string refid in refidList)
        {
            if (imageDictionary.ContainsKey(refid))
            {
                imageDictionary.Remove(refid);
            }

            if (refidProfilePicIdMap.ContainsKey(refid))
            {
                refidProfilePicIdMap.Remove(refid);
            }
        }

        if (refidList.Count > 0)
        {
            dirtyBit = true;
        }
    }

    /// <summary>
    /// Static lookup keyed by asset name. The first request loads from the popup bundle and caches
    /// the result, even when that result is null.
    /// </summary>
    public static Sprite GetSoloPlayImage(string assetName)
    {
        if (soloPlaySpritesCache.ContainsKey(assetName))
        {
            return soloPlaySpritesCache[assetName];
        }
        else
        {
            UnityEngine.Object temp = new UnityEngine.Object();
            Sprite sprite = (Sprite)WarsAssetLoader.LoadAsset(temp, AssetLoader.AssetTypes.ASSET_TYPE_SPRITE, assetName, "popupassetbundle");
            soloPlaySpritesCache.Add(assetName, sprite);
            return sprite;
        }
    }

    /// <summary>
    /// Loads the bot sprite lazily and returns the shared static instance.
    /// </summary>
    public static Sprite GetSmartBotImage()
    {
        if (smartBotSprite == null)
        {
            LoadSmartBotSprite();
        }
        return smartBotSprite;
    }

    private static void LoadSmartBotSprite()
    {
        if (smartBotSprite == null)
        {
            smartBotSprite = (Sprite)WarsAssetLoader.LoadAsset(smartBotSprite, AssetLoader.AssetTypes.ASSET_TYPE_SPRITE, "Bot", "popupassetbundle");
        }
    }

    /// <summary>
    /// The local starts as null, so the asset is loaded again on every call.
    /// </summary>
    private Sprite LoadWhiteSmartBotSprite()
    {
        Sprite whiteSmartBotSprite = null;
        if (whiteSmartBotSprite == null)
        {
            whiteSmartBotSprite = (Sprite)WarsAssetLoader.LoadAsset(whiteSmartBotSprite, AssetLoader.AssetTypes.ASSET_TYPE_SPRITE, "White Bot", "popupassetbundle");
        }

        return whiteSmartBotSprite;
    }

    /// <summary>
    /// Loads the named asset on every call without caching it.
    /// </summary>
    private Sprite LoadD0FtueBotSprite(string assetName)
    {
        UnityEngine.Object temp = new UnityEngine.Object();
        Sprite sprite = (Sprite)WarsAssetLoader.LoadAsset(temp, AssetLoader.AssetTypes.ASSET_TYPE_SPRITE, assetName, "popupassetbundle");
        return sprite;
    }

}
