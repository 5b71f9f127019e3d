/*
 * Base for game objects that read settings from ConfigDatabase. The section is fetched lazily from
 * GetTableKey and GetConfigKey, and it is cached. Once the kernel is loaded, each level scene load
 * triggers LoadConfig, which subclasses override. Update calls OnUpdate only while IsNeedUpdate
 * allows it. OnPoolFetch and OnPoolRelease are the methods that Pooler's messages reach.
 */
using uFrame.IOC;
using uFrame.Kernel;
using UniRx;

namespace GartaLin
{
    /// <summary>
    /// Основа объектов игры: конфигурация из ConfigDatabase (таблица GetTableKey(), секция GetConfigKey()),
    /// загрузка конфигурации при загрузке сцены, цикл обновления и хуки пула.
    /// </summary>
    public class Entity : uFrameComponent
    {
        public string id;
        public string guid;

        protected IniSectionAccessor _config;

        public IniSectionAccessor config
        {
            get
            {
                // The section is found once and kept, so changing id or the keys afterwards does
                // not change config unless _config is reset.
                if (_config == null)
                {
                    _config = ConfigDatabase.instance.GetSection(GetTableKey(), GetConfigKey());
                }
                return _config;
            }
        }

        protected IUFrameContainer container
        {
            get { return uFrameKernel.Container; }
        }

        public virtual void Awake()
        {
        }

        public override void KernelLoaded()
        {
            base.KernelLoaded();
            // Only loads whose root is a GameScene count, so menu and map scenes do not trigger
            // LoadConfig.
            this.OnEvent<SceneLoaderEvent>()
                .Where(x => x.State == SceneState.Loaded && x.SceneRoot is GameScene)
                .Subscribe(x => OnSceneLoaded());
        }

        public virtual void Update()
        {
            if (IsNeedUpdate())
            {
                OnUpdate();
            }
        }

        public virtual bool IsNeedUpdate()
        {
            // By default nothing updates before the kernel has loaded.
            return uFrameKernel.IsKernelLoaded;
        }

        public virtual void OnUpdate()
        {
        }

        public virtual void LoadConfig()
        {
        }

        /// <summary>Сцена уровня загружена (или объект создан на уже загруженной): читается конфигурация.</summary>
        public virtual void OnSceneLoaded()
        {
            LoadConfig();
        }

        public virtual string GetConfigKey(int overrideLevel = -1)
        {
            // The base version ignores overrideLevel and always uses id.
            return id;
        }

        public virtual string GetTableKey()
        {
            return "objects";
        }

        public virtual string GetPoolName()
        {
            return name;
        }

        public virtual void OnPoolFetch()
        {
        }

        public virtual void OnPoolRelease()
        {
        }
    }
}
