using System;
using System.Collections.Generic;
using DG.Tweening;
using Game.GameFramework.Extensions.UI;
using GameFramework.Resource;
using GameSlash;
using SlashUIFramework;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Game.GameFramework.Extensions.UI
{
    /// <summary>Base of every screen, opened and closed by BattleWindowManager; Unity's Update feeds OnUpdate.</summary>
    public class UGuiFormLogic : MonoBehaviour
    {
        protected internal virtual void OnInit(object userData)
        {
        }

        protected internal virtual void OnOpen(object userData)
        {
        }

        protected internal virtual void OnClose(object userData)
        {
        }

        protected internal virtual void OnUpdate(float elapseSeconds, float realElapseSeconds)
        {
        }

        private void Update()
        {
            OnUpdate(Time.deltaTime, Time.deltaTime);
        }

        public void DoRestartById(string id)
        {
            foreach (DOTweenAnimation animation in GetComponentsInChildren<DOTweenAnimation>())
            {
                animation.DORestartById(id);
            }
        }

        public void RewindAnimation()
        {
            foreach (DOTweenAnimation animation in GetComponentsInChildren<DOTweenAnimation>())
            {
                animation.DORewind();
            }
        }

        /// <summary>Closes the message box that was open before this one; the screens of the form layer stay.</summary>
        public void UnloadPreviewUIForm()
        {
            BoxWindowData preview = BattleWindowManager.Instance.OpenBoxes.FindLast(box => box.Form != this && box.Context.Format == UIFormat.Battle_Message);
            if (preview != null)
            {
                BattleWindowManager.Instance.CloseMessageBox(preview.Form);
            }
        }
    }

    public class BattleWindowManager
    {
        public static BattleWindowManager Instance = new BattleWindowManager();

        /// <summary>The open screens of every layer, in the order they were opened.</summary>
        public readonly List<BoxWindowData> OpenBoxes = new List<BoxWindowData>();
        private readonly Dictionary<UIFormat, GameObject> layers = new Dictionary<UIFormat, GameObject>();

        public void ShowMessageBox(UIContext context, object userData)
        {
            GameEntry.Resource.LoadAsset($"Assets/UIForms/{context.UIName}.prefab", new LoadAssetCallbacks((assetName, asset, duration, data) =>
            {
                if (!layers.TryGetValue(context.Format, out GameObject layer))
                {
                    layers[context.Format] = layer = new GameObject(context.Format.ToString());
                }

                GameObject screen = (GameObject)Object.Instantiate((Object)asset, layer.transform);
                BoxWindowData windowData = new BoxWindowData { Context = context, Form = screen.GetComponent<UGuiFormLogic>(), UserData = userData };
                OpenBoxes.Add(windowData);
                windowData.Form.OnInit(windowData);
                windowData.Form.OnOpen(windowData);
            }));
        }

        /// <summary>Closes an open screen; a screen that is already closed is left alone.</summary>
        public void CloseMessageBox(UGuiFormLogic form)
        {
            BoxWindowData windowData = OpenBoxes.Find(box => box.Form == form);
            if (windowData == null)
            {
                return;
            }

            OpenBoxes.Remove(windowData);
            form.OnClose(windowData);
            Object.Destroy(form.gameObject);
        }
    }
}

namespace GameSlash
{
    public class BaseShopUIForm : UGuiFormLogic
    {
    }
}

namespace SlashUIFramework
{
    public enum UIFormat
    {
        Battle_Form,
        Battle_Message
    }

    public class UIContext
    {
        public string UIName { get; }
        public UIFormat Format { get; }

        public UIContext(string uiName, UIFormat format)
        {
            UIName = uiName;
            Format = format;
        }
    }

    /// <summary>What a screen is opened with: its context, the screen itself and the caller's UserData.</summary>
    public class BoxWindowData
    {
        public UIContext Context;
        public UGuiFormLogic Form;
        public object UserData;
    }

    public class TipWindowManager
    {
        public static TipWindowManager Instance = new TipWindowManager();

        public void ShowTip(UIContext context, string key)
        {
            BattleWindowManager.Instance.ShowMessageBox(context, key);
        }
    }

    public enum ResourceBarBackEnum
    {
        None
    }

    public record ResourceBarData(Action backBtnEvent, ResourceBarBackEnum backType, bool isShowBack, bool isShowTopRight);

    public class ResourceBarManager
    {
        public static ResourceBarManager Instance = new ResourceBarManager();

        /// <summary>What the top resource bar shows, null while it is closed.</summary>
        public ResourceBarData Current;

        public void ShowResourceBar(ResourceBarData data)
        {
            Current = data;
        }

        public void CloseResourceBar()
        {
            Current = null;
        }
    }
}
