using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace RalraLia
{
    /// <summary>
    /// Runs one tutorial at a time. Each tutorial is a list of steps from the config; a step waits
    /// for the button it names to be pressed, or, when it names none, for a tap anywhere. Finished
    /// tutorials are saved and never run again.
    /// </summary>
    public class TutorialManager : SingletonMono<TutorialManager>, ISaveData
    {
        public const int T4_FREE_ENHANCE = 4;
        public const int T7_UNLOCK_FREE_GACHA = 7;
        public const int T10_UPGRADE_SUCCESS_RATE = 10;
        public const int T13_FREE_CHEST = 13;
        public const int T15_GET_FINGERPACK = 15;
        public const int T16_GET_GOLDENPACK = 16;

        private const string CONFIG_PATH = "Assets/Resources_Asset/Common/Config/Config_Tutorial.json";

        public enum ETutorialEventTrigger
        {
            /// <summary>
            /// A step has started and its pointer is shown.
            /// </summary>
            SpawnGameObject,
        }

        [Serializable]
        public class TutorialStep
        {
            /// <summary>
            /// Name (or path end) of the button the step waits for; empty means a tap anywhere.
            /// </summary>
            public string button;
        }

        [Serializable]
        public class TutorialConfig
        {
            public int id;
            public List<TutorialStep> steps;
        }

        [Serializable]
        public class TutorialConfigs : GConfigDataTable<TutorialConfig>
        {
            public TutorialConfigs() : base("TutorialConfigs")
            {
            }

            protected override void OnDataLoaded()
            {
                this.RebuildIndexField<int>("id");
            }

            public TutorialConfig GetConfig(int id)
            {
                return this.FindRecordByIndex<int>("id", id);
            }
        }

        [Serializable]
        public class TutorialSaveData
        {
            public List<int> CompletedTutorials = new List<int>();
        }

        public TutorialConfigs mTutorialConfigs;

        /// <summary>
        /// Tells the player what the current step waits for; empty when no tutorial is on.
        /// </summary>
        public Text StepText;

        public event Action<int, ETutorialEventTrigger> OnTutorialEvent;

        private TutorialSaveData mData = new TutorialSaveData();

        private int mCurrentId = -1;
        private int mCurrentStep;
        private Action mOnDone;
        private Action[] mStepActions;

        /// <summary>
        /// The frame the current step started; input of that frame does not count for it.
        /// </summary>
        private int mStepFrame;
        private Button mStepButton;

        public bool OnTutorial
        {
            get { return mCurrentId >= 0; }
        }

        void Awake()
        {
            ConfigLoader.LoadDataConfig(ref mTutorialConfigs, CONFIG_PATH);
        }

        public bool IsCompleteTutorial(int id)
        {
            return mData.CompletedTutorials.Contains(id);
        }

        /// <summary>
        /// True once the given step of the tutorial is passed, or the whole tutorial is done.
        /// </summary>
        public bool IsCompleteTutorialStep(int id, int step)
        {
            return IsCompleteTutorial(id) || (mCurrentId == id && mCurrentStep > step);
        }

        public bool IsOnTutorial(int id)
        {
            return mCurrentId == id;
        }

        /// <summary>
        /// Starts the tutorial unless another one is on or it is already done. onStart runs at once,
        /// stepActions[i] when step i is done, onDone when the last step is done.
        /// </summary>
        public void TriggerTutorial(int id, Action onStart = null, Action onDone = null, Action[] stepActions = null)
        {
            if (OnTutorial || IsCompleteTutorial(id))
                return;

            mCurrentId = id;
            mCurrentStep = 0;
            mOnDone = onDone;
            mStepActions = stepActions;

            if (onStart != null)
                onStart();

            StartStep();
        }

        /// <summary>
        /// Marks the tutorial done without running it, when the player did its action anyway.
        /// </summary>
        public void ForceDoneTutorial(int id)
        {
            if (mCurrentId == id)
            {
                mCurrentId = -1;
                mStepButton = null;
                StepText.text = string.Empty;
            }

            if (IsCompleteTutorial(id))
                return;

            mData.CompletedTutorials.Add(id);
            Singleton<SaveGameManager>.instance.Save();
        }

        void StartStep()
        {
            mStepFrame = Time.frameCount;
            mStepButton = null;

            TutorialStep step = mTutorialConfigs.GetConfig(mCurrentId).steps[mCurrentStep];
            StepText.text = "Tutorial " + mCurrentId + " step " + (mCurrentStep + 1) + ": " + (string.IsNullOrEmpty(step.button) ? "tap" : "press " + step.button);

            if (OnTutorialEvent != null)
                OnTutorialEvent(mCurrentId, ETutorialEventTrigger.SpawnGameObject);

            WatchStepButton();
        }

        void Update()
        {
            if (!OnTutorial)
                return;

            TutorialStep step = mTutorialConfigs.GetConfig(mCurrentId).steps[mCurrentStep];
            if (string.IsNullOrEmpty(step.button))
            {
                if (Input.GetMouseButtonDown(0) && Time.frameCount != mStepFrame)
                    DoneStep();
                return;
            }

            WatchStepButton();
        }

        /// <summary>
        /// Listens to the current step's button. It may appear later (a popup opening), so it is
        /// looked for until found.
        /// </summary>
        void WatchStepButton()
        {
            TutorialStep step = mTutorialConfigs.GetConfig(mCurrentId).steps[mCurrentStep];
            if (string.IsNullOrEmpty(step.button))
                return;

            if (mStepButton == null || !mStepButton.gameObject.activeInHierarchy)
            {
                mStepButton = FindButton(step.button);
                if (mStepButton != null)
                {
                    // The step points at this button, so it can be pressed even where its screen
                    // shows it as already chosen (the selected hero's avatar, the open tab).
                    mStepButton.interactable = true;
                    int id = mCurrentId;
                    int stepIndex = mCurrentStep;
                    mStepButton.onClick.AddListener(() =>
                    {
                        if (mCurrentId == id && mCurrentStep == stepIndex)
                            DoneStep();
                    });
                }
            }
        }

        /// <summary>
        /// The active button whose object, or one of its parents, has the given name or path end.
        /// </summary>
        static Button FindButton(string name)
        {
            foreach (Button button in FindObjectsOfType<Button>())
            {
                if (!button.gameObject.activeInHierarchy)
                    continue;

                for (Transform t = button.transform; t != null; t = t.parent)
                {
                    string path = t.name;
                    for (Transform p = t.parent; p != null && path.Length < name.Length; p = p.parent)
                        path = p.name + "/" + path;

                    if (path == name || path.EndsWith("/" + name))
                        return button;
                }
            }

            return null;
        }

        void DoneStep()
        {
            if (mStepActions != null && mCurrentStep < mStepActions.Length && mStepActions[mCurrentStep] != null)
                mStepActions[mCurrentStep]();

            mCurrentStep++;
            if (mCurrentStep < mTutorialConfigs.GetConfig(mCurrentId).steps.Count)
            {
                StartStep();
                return;
            }

            mData.CompletedTutorials.Add(mCurrentId);
            mCurrentId = -1;
            mStepButton = null;
            StepText.text = string.Empty;
            Singleton<SaveGameManager>.instance.Save();

            Action onDone = mOnDone;
            mOnDone = null;
            mStepActions = null;
            if (onDone != null)
                onDone();
        }

        public object GetData()
        {
            return mData;
        }

        public void SetData(string data)
        {
            if (string.IsNullOrEmpty(data))
            {
                mData = new TutorialSaveData();
                return;
            }

            mData = JsonUtility.FromJson<TutorialSaveData>(data);
        }

        public void RegisterSaveData()
        {
            Singleton<SaveGameManager>.instance.RegisterMandatoryData("tutorialdata", this);
        }
    }
}
