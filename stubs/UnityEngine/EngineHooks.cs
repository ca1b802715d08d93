// Stand-in for the Unity engine (UnityEngine): Engine, the loop's hooks for input, scenes, physics 2D and animators.
namespace UnityEngine
{
    public static partial class Engine
    {
        /// <summary>Input edges for this frame, then scene loads due.</summary>
        static partial void FrameStarted()
        {
            Input.FrameStarted();
            SceneManagement.SceneManager.FrameStarted();
        }

        static partial void FixedStepped() => Physics2D.Step(Time.fixedDeltaTime);

        /// <summary>Animators advance; a quit asked by this frame's scripts writes PlayerPrefs, as Unity does on quitting.</summary>
        static partial void AnimatorsStepped()
        {
            Animator.StepAll();
            if (Application.isQuitting) PlayerPrefs.SaveIfChanged();
        }

        static partial void Resetting()
        {
            Input.Reset();
            SceneManagement.SceneManager.Reset();
            Resources.Reset();
            Physics2D.Reset();
            Screen.Reset();
            QualitySettings.Reset();
            PlayerPrefs.Reload();
            AudioListener.volume = 1f;
        }
    }
}
