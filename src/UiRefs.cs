using UnityEngine;

public class UiRefs : MonoBehaviour
{
    [HideInInspector] public bool _isShown = false; // this is only read but never written by Main. Set it in the code when you need to (set it at the end of methods in ControlUiRefsGo.cs).

    protected bool _initalShowDone = false;
    protected bool _initalHideDone = false;

    [System.Obsolete("Use \"this.gameObjectOfMe\" instead of \"this.gameObject\"")]
    new public GameObject gameObject {
        get
        {
            throw new System.NotImplementedException("Thou shall not access the gameObject through UiRefs!");
        }
        set
        {
            throw new System.NotImplementedException("Thou shall not access the gameObject through UiRefs!");
        }
    } // just a dummy for the obsolete method to work. Can be removed safely...

    protected GameObject gameObjectOfMe { get
        {
            // base.gameObject bypasses the throwing override above.
            return base.gameObject;
        }
    } // return the same as base.gameObject...

    public string getName() {
        return gameObjectOfMe.name;
    }

    public bool isShown
    {
        get { return _isShown; }

        set
        {
            // Hooks run only on a real change and before _isShown is assigned, so they still see
            // the old state.
            if (!_isShown && value)
                OnShowMe();
            if (_isShown && !value)
                OnHideMe();

            _isShown = value;
        }
    }

    public void Awake()
    {
        // Starts in step with scene activation, so the first isShown change fires the right hook.
        _isShown = gameObjectOfMe.activeInHierarchy;
    }

    protected virtual void OnShowMe()
    {
        gameObjectOfMe.SetActive(true);
        _isShown = true;
    }

    protected virtual void OnHideMe()
    {
        gameObjectOfMe.SetActive(false);
        _isShown = false;
    }

    public void DoIntialShow()
    {
        // Only the first call acts, and it skips OnShowMe, so subclass hooks such as the back
        // stack or animation don't run.
        if (!_initalShowDone)
        {
            _initalShowDone = true;
            gameObjectOfMe.SetActive(true);
            _isShown = true;
        }
    }

    public void DoInitialHide()
    {
        if (!_initalHideDone)
        {
            _initalHideDone = true;
            gameObjectOfMe.SetActive(false);
            _isShown = false;
        }
    }
}

public class GoProxyProp<T>
{
    public GoProxyProp(T startValue)
    {
        value = startValue;
    }

    public T value { get; set; }
}
