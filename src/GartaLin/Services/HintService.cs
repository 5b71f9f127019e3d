/*
 * Shows one hint panel at a time over an IHintable, filled from a ShowHintCmd. Show records the
 * target as current and moves the panel to the target's hint position. It then fills the header,
 * the description and four resource lists, each a child found by name. A later Show overwrites the
 * content in place. HideHintCmd hides the panel only when it names the current target, so a hide
 * from an object that no longer owns the hint leaves another object's hint open. A scene unload
 * hides the panel unconditionally.
 */
using GartaLin.Classes;
using GartaLin.Components;
using GartaLin.Interfaces;
using uFrame.Kernel;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace GartaLin.Services
{
    public class ShowHintCmd
    {
        public IHintable target;
        public string overrideHeader;
        public Resource[] overrideRequire;
        public WorkerEntity.eWorkerType workerType;
        public bool click;
        /// <summary>
        /// Channels are written as 0-255 values divided by 255.
        /// </summary>
        public Color headerColor = new Color(36 / 255f, 9 / 255f, 1 / 255f, 1f);
        public bool showHeader = true;
        public bool showDescription = true;
        public bool showRequire = true;
        public bool showProduce = true;
        public bool showWillProduce = true;
        public bool showStack = true;
    }

    public class HideHintCmd
    {
        public IHintable target;
    }

    /// <summary>
    /// Подсказка над объектом (панель "ui-hint"): заголовок, описание и списки ресурсов
    /// "require", "produce", "willproduce", "stack" (UIHintResources с подписью "label").
    /// </summary>
    public class HintService : SystemServiceMonoBehavior
    {
        public RectTransform panel;

        private IHintable current;

        public override void Setup()
        {
            base.Setup();
            panel.gameObject.SetActive(false);
            this.OnEvent<ShowHintCmd>().Subscribe(Show);
            this.OnEvent<HideHintCmd>().Subscribe(x =>
            {
                if (x.target == current)
                {
                    Hide();
                }
            });
            this.OnEvent<SceneLoaderEvent>().Where(x => x.State == SceneState.Unloaded).Subscribe(x => Hide());
        }

        public void Show(ShowHintCmd cmd)
        {
            if (cmd.target == null)
            {
                return;
            }
            current = cmd.target;
            panel.gameObject.SetActive(true);
            panel.position = cmd.target.GetHintPosition();

            var header = panel.FindChild("header").GetComponent<Text>();
            // An override header stays visible even when showHeader is false.
            header.gameObject.SetActive(cmd.showHeader || cmd.overrideHeader != null);
            header.text = cmd.overrideHeader ?? cmd.target.GetHeader();
            header.color = cmd.headerColor;

            var description = panel.FindChild("description").GetComponent<Text>();
            // Visibility follows the text, so the line is hidden when the description is null or
            // empty or showDescription is false.
            description.text = cmd.showDescription ? cmd.target.GetDescription() : null;
            description.gameObject.SetActive(!string.IsNullOrEmpty(description.text));

            ShowList("require", cmd.showRequire, cmd.overrideRequire ?? cmd.target.GetRequire(), cmd.target.GetRequireString(), true, cmd.workerType, cmd.click);
            ShowList("produce", cmd.showProduce, cmd.target.GetProduce(), cmd.target.GetProduceString(), false, WorkerEntity.eWorkerType.WORKER, false);
            ShowList("willproduce", cmd.showWillProduce, cmd.target.GetWillProduce(), cmd.target.GetWillProduceString(), false, WorkerEntity.eWorkerType.WORKER, false);
            ShowList("stack", cmd.showStack, cmd.target.GetStack(), cmd.target.GetStackString(), false, WorkerEntity.eWorkerType.WORKER, false);
        }

        private void ShowList(string name, bool show, Resource[] resources, string label, bool check, WorkerEntity.eWorkerType workerType, bool click)
        {
            var list = panel.FindChild(name);
            // A null resource array is treated as empty.
            resources = resources ?? new Resource[0];
            // A list appears only when enabled and when it has resources or asks for a worker type
            // other than WORKER. The last three lists always pass WORKER, so they appear only with
            // resources. An empty require list still shows when a different worker type is
            // requested.
            var visible = show && (resources.Length > 0 || workerType != WorkerEntity.eWorkerType.WORKER);
            list.gameObject.SetActive(visible);
            if (visible)
            {
                list.FindChild("label").GetComponent<Text>().text = label;
                list.GetComponent<UIHintResources>().Setup(resources, check, workerType, click);
            }
        }

        public void Hide()
        {
            current = null;
            panel.gameObject.SetActive(false);
        }
    }
}
