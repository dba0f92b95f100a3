/*
 * Runs two kinds of timed cutscene from one singleton MonoBehaviour: a hero evolution sequence,
 * and intros that fade in an object and move it into place. StartEvolutionCutscene loads the old
 * and new hero prefabs, fills in the text and stars, and then hands the timing to CRHeroEvolution.
 * StartIntro keys each intro coroutine by its hash code in mIntroCache and blocks UI input.
 * CRIntro or ForceStopCoroutine removes that key, and input comes back only when the cache is
 * empty. Both kinds set the shared OnCutScene flag, and starting an evolution while it is set
 * stops every cached intro first.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using TormeRix.Gameplay;

public class CutSceneManager : RalraLia.SingletonMono<CutSceneManager>
{
    /// <summary>
    /// This manager's own fade sprite, separate from UIManager's FadeBG. It is set to opaque black
    /// for an evolution and faded in and out for intros.
    /// </summary>
    public SpriteRenderer FadeBG;
    public GameObject HeroEvolutionFXPrefab;
    /// <summary>
    /// Index i is shown when i &lt; level, and CRHeroEvolution later shows Stars[_level], so the
    /// array needs at least _level + 1 entries.
    /// </summary>
    public SpriteRenderer[] Stars;
    public TextMesh HeroName;
    public TextMesh HeroDMG;
    public TextMesh UnlockSlotTxt;
    [HideInInspector]
    public bool OnCutScene = false;
    /// <summary>
    /// Key of the most recently started intro. CRIntro reads it on its first step to learn its own
    /// key.
    /// </summary>
    private int CurrentIntro = 0;
    public GameObject EvolutionObj;
    public GameObject OldHero;
    public GameObject NewHero;
    private GameObject CurrentOldHero;
    private GameObject CurrentNewHero;

    /// <summary>
    /// Running intro coroutines, keyed by the id that StartIntro returns.
    /// </summary>
    private Dictionary<int, System.Collections.IEnumerator> mIntroCache = new Dictionary<int, System.Collections.IEnumerator>();

    public void StartEvolutionCutscene(int heroID, int _level, string _heroName, RalraLia.BigInteger _oldDPS, RalraLia.BigInteger _newDPS, System.Action _onDone = null)
    {
        // Stops the cached intros and turns UI input back on, since those intros had switched it
        // off before the evolution took over.
        if (OnCutScene)
        {
            foreach (KeyValuePair<int, System.Collections.IEnumerator> pair in mIntroCache)
            {
                if (pair.Value != null)
                {
                    StopCoroutine(pair.Value);
                }
            }
            mIntroCache.Clear();
            RalraLia.SingletonMono<RalraLia.UIManager>.instance.mUIEventSystem.SetActive(true);
        }
        OnCutScene = true;
        // UIManager's fade goes from transparent to opaque over 0.7 s, which matches the first
        // wait in CRHeroEvolution.
        RalraLia.SingletonMono<RalraLia.UIManager>.instance.FadeBG.gameObject.SetActive(true);
        RalraLia.SingletonMono<RalraLia.UIManager>.instance.FadeBG.color = new Color(0, 0, 0, 0);
        RalraLia.SingletonMono<RalraLia.UIManager>.instance.FadeBG.DOFade(1f, 0.7f);

        string path = string.Empty;
        // Maps heroID to its asset folder; any other id leaves the path empty. For example, heroID
        // 2 at _level 1 loads "Jack/EvolutionFX/Old_1.prefab" and "New_2.prefab".
        switch (heroID)
        {
            case 0:
                path = "Beast";
                break;
            case 1:
                path = "Mermaid";
                break;
            case 2:
                path = "Jack";
                break;
            case 3:
                path = "Cat";
                break;
            case 4:
                path = "Alad";
                break;
            case 5:
                path = "Santa";
                break;
        }

        if (CurrentOldHero != null)
        {
            // Destroys the earlier instance at once, so it is gone before the new child is
            // parented to the same anchor.
            DestroyImmediate(CurrentOldHero);
        }

        CurrentOldHero = Instantiate(ResourceManager.Load<GameObject>(TormeRix.Config.TapGlobalConfig.AssetHeroPath +
                                                                      string.Format("{0}/EvolutionFX/Old_{1}.prefab", path, _level)));
        CurrentOldHero.transform.SetParent(OldHero.transform,false);

        if (CurrentNewHero != null)
        {
            DestroyImmediate(CurrentNewHero);
        }

        CurrentNewHero = Instantiate(ResourceManager.Load<GameObject>(TormeRix.Config.TapGlobalConfig.AssetHeroPath +
                                                                      string.Format("{0}/EvolutionFX/New_{1}.prefab", path, _level+1)));
        CurrentNewHero.transform.SetParent(NewHero.transform, false);

        CurrentOldHero.SetActive(true);
        // The new hero stays hidden until CRHeroEvolution reveals it partway through.
        CurrentNewHero.SetActive(false);

        FadeBG.gameObject.SetActive(true);
        FadeBG.color = Color.black;

        HeroName.text = _heroName;
        // The name starts hidden at scale 4; CRHeroEvolution shows it and shrinks it to 1 over 0.3
        // s.
        HeroName.transform.localScale = new Vector3(4f, 4f, 4f);
        HeroName.gameObject.SetActive(false);

        HeroDMG.text = "DPS: " + _oldDPS.ToDisplayString();
        UnlockSlotTxt.gameObject.SetActive(false);

        // Shows the stars already earned. For example, _level 2 shows Stars[0] and Stars[1].
        for (int i = 0; i < Stars.Length; i++)
        {
            Stars[i].gameObject.SetActive(i < _level);
        }

        StartCoroutine(CRHeroEvolution(_level, _newDPS, _onDone));
    }

    /// <summary>
    /// Timeline in seconds: 0.7 fade, name; +1 old effect; +1.3 burst and shake; +1 new hero; +1
    /// skill; +2 new star and DPS; +1.5 hide; +0.5 fade out. That is 9 s in all.
    /// </summary>
    private IEnumerator CRHeroEvolution(int _level, RalraLia.BigInteger _newDPS, System.Action _onDone)
    {
        yield return new WaitForSeconds(0.7f);

        // The whole UI object is hidden while the evolution plays and is shown again at the end.
        RalraLia.SingletonMono<RalraLia.UIManager>.instance.gameObject.SetActive(false);
        EvolutionObj.SetActive(true);
        HeroName.gameObject.SetActive(true);
        HeroName.transform.DOScale(1f, 0.3f);

        yield return new WaitForSeconds(1f);

        CurrentOldHero.GetComponent<EvolutionEffectController>().StartEffect();

        yield return new WaitForSeconds(1.3f);
        var fx = Instantiate(HeroEvolutionFXPrefab);
        // The burst effect is placed at a fixed world position.
        fx.transform.position = new Vector3(-4.05f, 0, -950);
        Camera.main.GetComponent<CameraScale>().ShakeCamera(0.3f, 1f);

        yield return new WaitForSeconds(1f);
        CurrentNewHero.SetActive(true);
        CurrentNewHero.GetComponent<EvolutionEffectController>().StartEffect();

        yield return new WaitForSeconds(1f);
        CurrentNewHero.GetComponent<EvolutionEffectController>().PlayAnimationSkill();

        yield return new WaitForSeconds(2f);
        // Lights the next star; for example, _level 2 turns on the third star.
        Stars[_level].gameObject.SetActive(true);
        // From level 3 up, the evolution also shows the slot-unlock text.
        if (_level >= 3)
        {
            UnlockSlotTxt.gameObject.SetActive(true);
        }
        else
        {
            UnlockSlotTxt.gameObject.SetActive(false);
        }
        HeroDMG.text = "DPS: " + _newDPS.ToDisplayString();

        yield return new WaitForSeconds(1.5f);
        EvolutionObj.SetActive(false);
        FadeBG.gameObject.SetActive(false);
        RalraLia.SingletonMono<RalraLia.UIManager>.instance.gameObject.SetActive(true);
        // UIManager's fade goes back to transparent and is hidden after the matching 0.5 s wait.
        RalraLia.SingletonMono<RalraLia.UIManager>.instance.FadeBG.DOFade(0, 0.5f);

        yield return new WaitForSeconds(0.5f);
        RalraLia.SingletonMono<RalraLia.UIManager>.instance.FadeBG.gameObject.SetActive(false);

        // The callback runs before OnCutScene clears and before the hero instances are destroyed.
        if (_onDone != null)
        {
            _onDone();
        }

        OnCutScene = false;

        if (CurrentOldHero != null)
        {
            Destroy(CurrentOldHero);
        }
        if (CurrentNewHero != null)
        {
            Destroy(CurrentNewHero);
        }
    }

    /// <summary>
    /// Returns the key that ForceStopCoroutine takes to end this intro early.
    /// </summary>
    public int StartIntro(GameObject obj, Vector3 startPos,Vector3 endPos)
    {
        OnCutScene = true;
        RalraLia.SingletonMono<RalraLia.UIManager>.instance.mUIEventSystem.SetActive(false);
        FadeBG.gameObject.SetActive(true);
        // The fade-in lasts 0.5 s, the same as CRIntro's first wait, and obj stays hidden until
        // then.
        FadeBG.DOFade(1f, 0.5f);
        obj.SetActive(false);
        System.Collections.IEnumerator coroutine = CRIntro(obj, startPos, endPos);
        // The iterator's hash code is the key; if two intros share a key, the later one replaces
        // the earlier entry.
        int id = coroutine.GetHashCode();
        mIntroCache[id] = coroutine;
        CurrentIntro = id;
        StartCoroutine(coroutine);
        return id;
    }
    private IEnumerator CRIntro(GameObject obj, Vector3 startPos, Vector3 endPos)
    {
        // StartIntro sets CurrentIntro to this intro's key right before starting it, and a
        // coroutine runs at once up to its first yield, so this is the intro's own key.
        int id = CurrentIntro;
        yield return new WaitForSeconds(0.5f);
        
        // Takes x and y from startPos but fixes z at -999.
        obj.transform.position = new Vector3(startPos.x, startPos.y, -999);

        // Plays the appear effect for enemies whose graphic carries a MiniBossAppearFX.
        if (obj.GetComponent<TormeRix.Gameplay.EnemyLogic>() != null)
        {
            TormeRix.Gameplay.EnemyLogic enemy = obj.GetComponent<TormeRix.Gameplay.EnemyLogic>();
            MiniBossAppearFX fx = enemy.mCharacterGraphic.GetComponent<MiniBossAppearFX>();
            if (fx != null)
            {
                fx.StartEffect();
            }
        }

        obj.SetActive(true);

        yield return new WaitForSeconds(2f);
        // After 2 s on screen, the fade goes out over 0.5 s and is hidden when the tween
        // completes.
        FadeBG.DOFade(0f, 0.5f).OnComplete(() => FadeBG.gameObject.SetActive(false));

        yield return new WaitForSeconds(0.5f);
        // Moves to endPos over 0.5 s, and the next wait lets the tween finish before cleanup.
        obj.transform.DOMove(endPos, 0.5f);


        yield return new WaitForSeconds(0.5f);
        mIntroCache.Remove(id);
        // The cutscene and the blocked input end only with the last intro still running.
        if (mIntroCache.Count == 0)
        {
            OnCutScene = false;
            RalraLia.SingletonMono<RalraLia.UIManager>.instance.mUIEventSystem.SetActive(true);
        }

        // After arriving, a character object gets DoneInitCharacter.
        if (obj != null)
        {
            if(obj.GetComponent<TormeRix.Gameplay.CharacterLogic>() != null)
            {
                obj.GetComponent<TormeRix.Gameplay.CharacterLogic>().DoneInitCharacter();
            }
        }
    }

    /// <summary>
    /// Stops an intro early and hides the fade. OnCutScene clears and the UI event system is
    /// re-enabled only when no cached intros remain.
    /// </summary>
    public void ForceStopCoroutine(int id)
    {
        // An unknown id is ignored, but the empty-cache check below still runs. So with no intros
        // cached, any id clears OnCutScene and re-enables input.
        if (mIntroCache.ContainsKey(id))
        {
            if (mIntroCache[id] != null)
            {
                StopCoroutine(mIntroCache[id]);
                FadeBG.gameObject.SetActive(false);
            }
            mIntroCache.Remove(id);
        }
        if (mIntroCache.Count == 0)
        {
            OnCutScene = false;
            RalraLia.SingletonMono<RalraLia.UIManager>.instance.mUIEventSystem.SetActive(true);
        }
    }

}
