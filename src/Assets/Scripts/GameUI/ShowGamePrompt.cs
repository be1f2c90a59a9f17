/*
 * Picks at most one start-up prompt. The component hands itself to UpdateGamePromptConditions,
 * which tests remote-config conditions in a fixed priority and calls back the matching Do method.
 * Compulsory update outranks update, then feature, special offer and cross-promo. If none applies,
 * the prompt object is deactivated.
 */
using UnityEngine;

public class ShowGamePrompt : MonoBehaviour
{
    UpdateGamePromptConditions _promptCondictionChecker;
    [SerializeField]
    private GameObject _compulsaryUpdateObject;
    [SerializeField]
    private GameObject _haveUpdateObject;
    [SerializeField]
    private GameObject _featureObject;
    [SerializeField]
    private GameObject _specialOfferObject;
    [SerializeField]
    private GameObject _crossPromoObject;

    void Start()
    {
        RunCheck();
    }

    void RunCheck()
    {
        // Created once and reused on later RunCheck calls.
        if (_promptCondictionChecker == null)
        {
            _promptCondictionChecker = new UpdateGamePromptConditions(this);
        }
        _promptCondictionChecker.SomethingToShow();
    }

    public void DoCompulsaryUpdate()
    {
        // Instantiated as a child of this prompt's transform.
        Instantiate(_compulsaryUpdateObject, transform);
    }

    public void DoUpdate()
    {

    }

    public void DoFeature()
    {

    }

    public void DoSpecialOffer()
    {

    }

    public void DoCrossPromo()
    {

    }

    //used for button interaction
    public void Close()
    {
        gameObject.SetActive(false);
    }
}

public class UpdateGamePromptConditions
{
    ShowGamePrompt _promptShower;

    public UpdateGamePromptConditions(ShowGamePrompt shower)
    {
        _promptShower = shower;
    }

    public void SomethingToShow()
    {
        // Only the first true condition acts, and the later flags are not even read.
        if (haveCompulsaryUpdate())
        {
            _promptShower.DoCompulsaryUpdate();
        } else if (haveUpdate())
        {
            _promptShower.DoUpdate();
        } else if (haveFeature())
        {
            _promptShower.DoFeature();
        } else if (haveSpecialOffer())
        {
            _promptShower.DoSpecialOffer();
        } else if (haveCrossPromo())
        {
            _promptShower.DoCrossPromo();
        } else
        {
            _promptShower.Close();
        }
    }

    /// <summary>
    /// Example: a server value of 1.5 formats as "1.5", so an installed "1.4.2" compares lower
    /// (minor 4 &lt; 5) and forces the update, while "1.5.0" does not. A whole number such as 2
    /// formats as "2.0", since System.Version needs at least two parts.
    /// </summary>
    bool haveCompulsaryUpdate()
    {
        //the installed version is below the minimum the server asks for (1.5 is version 1.5)
        if (RemoteConfig.UpdateGameConfigData.MinimumVersion > 0 && new System.Version(Application.version) < new System.Version(RemoteConfig.UpdateGameConfigData.MinimumVersion.ToString("0.0###", System.Globalization.CultureInfo.InvariantCulture)))
        {
            return true;
        }
        return false;
    }

    bool haveUpdate()
    {
        return RemoteConfig.UpdateGameConfigData.ShowUpdate;
    }

    bool haveFeature()
    {
        return RemoteConfig.UpdateGameConfigData.ShowFeature;
    }

    bool haveSpecialOffer()
    {
        return RemoteConfig.UpdateGameConfigData.ShowUpsell;
    }

    bool haveCrossPromo()
    {
        return RemoteConfig.UpdateGameConfigData.ShowCrossPromo;
    }
}
