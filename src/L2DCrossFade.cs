/*
 * Cross-fades a Live2D character between a master layer and a shadow layer, each drawn through a
 * RawImage with its own camera. A fade value sets the master material's alpha and the shadow
 * shader's finalAlphaSpd. At 0 the master camera and the character's drawables whose names start
 * with "S_" are switched off, and at 1 the shadow camera is. Materials are per-instance copies
 * that are created lazily and destroyed in OnDestroy. init should run before a fade first reaches
 * 0, since the panel list it builds is null until then. L2DParams only holds a model's json, moc3
 * bytes and texture.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class L2DCrossFade : SingletonMonoBehaviour<L2DCrossFade> {


    public GameObject uGUIRawMaster;
    public GameObject uGUIRawShadow;

    /// <summary>
    /// Source materials, one per mode; NORMAL_ANIME and OLD_TV_ANIME index this array.
    /// </summary>
    [SerializeField]
    Material[] resMasterMat;
    [SerializeField]
    Material resShadowrMat;

    public Color shadowcolor;

    Color masterFade = Color.white;
    Color shadowFade = Color.white;
    int vanish_blue_id;

    /// <summary>
    /// Selects which copy masterMaterial returns; MaterialMode is the method that changes it.
    /// </summary>
    [HideInInspector]
    public int masterMaterialIndex;
    Material[] _masMat;
    public Material masterMaterial
    {

        get
        {
            // Every mode's copy is made on first access, so switching modes later reuses the
            // copies instead of creating new ones.
            if(_masMat == null)
            {
                _masMat = new Material[resMasterMat.Length];
                for(int i = 0; i < resMasterMat.Length; ++i)
                {
                    _masMat[i] = new Material(resMasterMat[i]);
                }
            }
            return _masMat[masterMaterialIndex];
        }
    }

    Material _shMat = null;
    public Material shadowMaterial
    {
        get {
            if (_shMat != null)
            {
                return _shMat;
            }
            else
            {
                return _shMat = new Material(resShadowrMat);
            }

        }
    }
    float shadowScrollOffset;
    GameObject[] disablePanels;

    /// <summary>
    /// Only the runtime copies are destroyed; the serialized source materials are left alone.
    /// </summary>
    private void OnDestroy() {
        if(_masMat != null) {
            foreach(var m in _masMat) {
                Destroy(m);
            }
            _masMat = null;
        }
        if(_shMat) {
            Destroy(_shMat);
        }
    }
    protected override void Awake()
    {
        base.Awake();

        // Touching both properties here creates the material copies before any fade uses them.
        uGUIRawMaster.GetComponent<RawImage>().material = masterMaterial;
        uGUIRawShadow.GetComponent<RawImage>().material = shadowMaterial;
        vanish_blue_id = Shader.PropertyToID("vanish_blue");
    }
    public void init(GameObject inCharacter)
    {

        var draw = inCharacter.transform.Find("Drawables");

        List<GameObject> sPrefixedParts = new List<GameObject>();
        var drawables = draw.GetComponentsInChildren<Transform>();
        foreach (var a in drawables) {
            // GetComponentsInChildren without includeInactive skips inactive objects, so parts
            // already hidden when init runs are not collected.
            if (a.name.IndexOf("S_", System.StringComparison.Ordinal) == 0) {
                sPrefixedParts.Add(a.gameObject);
            }
        }
        disablePanels = sPrefixedParts.ToArray();

        uGUIRawShadow.GetComponent<RawImage>().material = shadowMaterial;


    }


    void SetMasterCamera(bool active)
    {
        SingletonMonoBehaviour<L2DCameraCtrl>.Instance.upperCamera.gameObject.SetActive(active);
        uGUIRawMaster.SetActive(active);

    }
    void SetShadowCamera(bool active)
    {
        SingletonMonoBehaviour<L2DCameraCtrl>.Instance.shadowCamera.gameObject.SetActive(active);
        uGUIRawShadow.SetActive(active);

    }

    /// <summary>
    /// Records whether the panels are currently hidden, so the panel loop runs only when the fade
    /// crosses zero, not on every call.
    /// </summary>
    bool masterFadeIsZero;
    /// <summary>
    /// Affects only the master layer; unlike CrossFadeDirect, it turns the master camera on for
    /// every positive value, not only when coming back from zero.
    /// </summary>
    void MasterFadeDirect(float inFade) {
        masterFade.a = inFade;
        masterMaterial.color = masterFade;
        if (inFade <= 0f)    // = を忘れないように!
        {
            if (!masterFadeIsZero)
            {
                masterFadeIsZero = true;
                // The loop stops at the first destroyed or null entry, leaving the entries after
                // it unchanged.
                foreach (var a in disablePanels)
                {
                    if (a)
                    {
                        a.SetActive(false);
                    }
                    else
                    {
                        break;
                    }
                }
                SetMasterCamera(false);
            }
        }
        else
        {
            if (masterFadeIsZero)
            {
                masterFadeIsZero = false;
                foreach (var a in disablePanels)
                {
                    if (a)
                    {
                        a.SetActive(true);
                    }
                    else
                    {
                        break;
                    }
                }

            }
            SetMasterCamera(true);


        }

    }

    public void CrossFadeDirect(bool showMaster)
    {
        if(showMaster)
        {
            CrossFadeDirect(1f);
        }
        else
        {
            CrossFadeDirect(0f);
        }
    }
    /// <summary>
    /// E.g. 0.5 gives master alpha 0.5, finalAlphaSpd 0.5 and both cameras on; 0 also tints the
    /// shadow with shadowcolor and hides the master; 1 turns the shadow camera off.
    /// </summary>
    public void CrossFadeDirect(float inFade)
    {

        masterFade.a = inFade;
        masterMaterial.color = masterFade;
        shadowMaterial.SetFloat("finalAlphaSpd", inFade);
        if (inFade <= 0f)    // = を忘れないように!
        {
            shadowMaterial.SetColor(vanish_blue_id, shadowcolor);
            if (!masterFadeIsZero)
            {
                masterFadeIsZero = true;
                foreach (var a in disablePanels)
                {
                    if (a)
                    {
                        a.SetActive(false);
                    }
                    else
                    {
                        break;
                    }
                }
                SetMasterCamera(false);
            }
        }
        else
        {
            if (masterFadeIsZero)
            {
                masterFadeIsZero = false;
                foreach (var a in disablePanels)
                {
                    if (a)
                    {
                        a.SetActive(true);
                    }
                    else
                    {
                        break;
                    }
                }
                SetMasterCamera(true);

            }


        }
        // The shadow camera stays on for every value below 1, including 0.
        if(inFade >= 1f)
        {
            SetShadowCamera(false);
        }
        else
        {
            SetShadowCamera(true);
        }

    }

    bool fadeinBusy;

    /// <summary>
    /// Steps alpha by 1/64 once per frame, starting from its current value, so a fade from 0 takes
    /// 64 frames; it then snaps to exactly 1 and reports completion with callback(true).
    /// </summary>
    IEnumerator startFadeIn(UnityEngine.Events.UnityAction<bool> callback)
    {
        fadeinBusy = true;

        for (float fade = masterFade.a;  fade < 1f; )
        {
            yield return null;
            MasterFadeDirect(fade);
            fade += 0.015625f;
        }
        MasterFadeDirect(1f);

        if(callback!=null)
        {
            callback(true);
        }

        fadeinBusy = false;

    }

    /// <summary>
    /// The callback is first called with false to signal the start. Resetting the alpha field does
    /// not reach the material until the coroutine's first step on the next frame.
    /// </summary>
    public void FadeIn2(UnityEngine.Events.UnityAction<bool> callback = null)
    {
        if (callback != null)
        {
            callback(false);
        }
        masterFade.a = 0f;
        StartCoroutine(startFadeIn(callback));

    }

    public const int NORMAL_ANIME = 0;
    public const int OLD_TV_ANIME = 1;

    /// <summary>
    /// Activates the RawImage object briefly so the material can be assigned, then restores its
    /// earlier active state; a mode outside resMasterMat's range throws in the masterMaterial
    /// getter.
    /// </summary>
    public void MaterialMode(int mode)
    {
        var wasActive = uGUIRawMaster.activeSelf;
        uGUIRawMaster.SetActive(true);
        masterMaterialIndex = mode;
        uGUIRawMaster.GetComponent<RawImage>().material = masterMaterial;
        uGUIRawMaster.SetActive(wasActive);
    }

}

/// <summary>
/// HideInInspector only hides these public fields in the Inspector; Unity still serializes them.
/// </summary>
public class L2DParams : MonoBehaviour {
    [HideInInspector]
    public string json;
    [HideInInspector]
    public byte[] moc3;
    
    [HideInInspector]
    public Texture2D tex2d;
}
