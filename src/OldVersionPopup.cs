using UnityEngine;
using UnityEngine.UI;

public class OldVersionPopup : MonoBehaviour
{
    public Button closeButton;
    private Animator _animator;
    protected bool _animInProgress;

    public static OldVersionPopup Spawn(Transform parent)
    {
        var go = Instantiate(Resources.Load<GameObject>("Hud/OldVersionPopup"), parent);
        go.transform.SetAsLastSibling();
        return go.GetComponent<OldVersionPopup>();
    }
    private void Awake()
    {
        _animator = GetComponent<Animator>();
        // Starts the show clip from its first frame so reopening never resumes midway.
        _animator.Play("show_animation", -1, 0f);
        _animInProgress = true;
    }

    public void AnimationComplete(string animName)
    {
        // Animation events call this for both clips; only the hide clip ends with the popup
        // destroyed.
        if (animName.Equals("hide_animation"))
        {
            Destroy(gameObject);
        }
        _animInProgress = false;
    }

    public void OnClose()
    {
        // Ignored while a clip plays, so the show clip is not cut off and the hide clip is not
        // restarted.
        if (_animInProgress)
            return;

        _animator.Play("hide_animation", -1, 0f);
        _animInProgress = true;
    }
}
