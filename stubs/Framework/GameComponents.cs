// Stand-in for the XNA Framework's game components and services, which no package registry
// serves for this platform (net48 on Mono). It keeps the component model the engine builds on:
// the component interfaces, game time, components with enable/order properties, drawable ones
// whose visible/draw-order properties raise change events, the component collection with its
// added event, and the service container.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Microsoft.Xna.Framework.Graphics;

namespace Microsoft.Xna.Framework
{
    public interface IGameComponent
    {
        void Initialize();
    }

    public interface IUpdateable
    {
        bool Enabled { get; }
        int UpdateOrder { get; }
        void Update(GameTime gameTime);
    }

    public interface IDrawable
    {
        bool Visible { get; }
        int DrawOrder { get; }
        void Draw(GameTime gameTime);
        event EventHandler VisibleChanged;
        event EventHandler DrawOrderChanged;
    }

    public class GameTime
    {
        public GameTime()
        {
        }

        /// <summary>
        /// The totalRealTime argument is ignored and there is no TotalRealTime property in this
        /// stub, unlike XNA's GameTime, which keeps it.
        /// </summary>
        public GameTime(TimeSpan totalRealTime, TimeSpan elapsedRealTime, TimeSpan totalGameTime, TimeSpan elapsedGameTime)
        {
            ElapsedRealTime = elapsedRealTime;
            TotalGameTime = totalGameTime;
            ElapsedGameTime = elapsedGameTime;
        }

        public TimeSpan ElapsedRealTime { get; private set; }
        public TimeSpan TotalGameTime { get; private set; }
        public TimeSpan ElapsedGameTime { get; private set; }
    }

    public class GameComponent : IGameComponent, IUpdateable, IDisposable
    {
        private readonly Game game;

        public GameComponent(Game game)
        {
            // A null game is accepted: some entities are built before, or without, a game.
            this.game = game;
        }

        public Game Game
        {
            get { return game; }
        }

        /// <summary>
        /// Setting Enabled or UpdateOrder raises no event in this stub, and IUpdateable here also
        /// lacks these events; XNA raises EnabledChanged and UpdateOrderChanged.
        /// </summary>
        public bool Enabled { get; set; } = true;
        public int UpdateOrder { get; set; }

        public virtual void Initialize()
        {
        }

        public virtual void Update(GameTime gameTime)
        {
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // A disposed component leaves its game's component list.
            if (disposing && game != null)
            {
                game.Components.Remove(this);
            }
        }
    }

    public class DrawableGameComponent : GameComponent, IDrawable
    {
        private bool visible = true;
        private int drawOrder;

        public DrawableGameComponent(Game game)
            : base(game)
        {
        }

        public bool Visible
        {
            get { return visible; }
            set
            {
                if (visible != value)
                {
                    visible = value;
                    OnVisibleChanged(this, EventArgs.Empty);
                }
            }
        }

        public int DrawOrder
        {
            get { return drawOrder; }
            set
            {
                if (drawOrder != value)
                {
                    drawOrder = value;
                    OnDrawOrderChanged(this, EventArgs.Empty);
                }
            }
        }

        public GraphicsDevice GraphicsDevice
        {
            get
            {
                IGraphicsDeviceService service = GraphicsService;
                return service == null ? null : service.GraphicsDevice;
            }
        }

        private IGraphicsDeviceService GraphicsService
        {
            get { return Game == null ? null : Game.Services.GetService(typeof(IGraphicsDeviceService)) as IGraphicsDeviceService; }
        }

        public event EventHandler VisibleChanged;
        public event EventHandler DrawOrderChanged;

        /// <summary>
        /// Content loads once here; XNA's component also reloads and unloads it when the device is
        /// created, reset or disposed, and has an UnloadGraphicsContent method, which this stub
        /// lacks.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            if (GraphicsService != null)
            {
                LoadGraphicsContent(true);
            }
        }

        public virtual void Draw(GameTime gameTime)
        {
        }

        protected virtual void LoadGraphicsContent(bool loadAllContent)
        {
        }

        protected virtual void OnVisibleChanged(object sender, EventArgs args)
        {
            VisibleChanged?.Invoke(sender, args);
        }

        protected virtual void OnDrawOrderChanged(object sender, EventArgs args)
        {
            DrawOrderChanged?.Invoke(sender, args);
        }
    }

    public class GameComponentCollectionEventArgs : EventArgs
    {
        public GameComponentCollectionEventArgs(IGameComponent gameComponent)
        {
            GameComponent = gameComponent;
        }

        public IGameComponent GameComponent { get; private set; }
    }

    public sealed class GameComponentCollection : Collection<IGameComponent>
    {
        /// <summary>
        /// Only additions raise an event in this stub; XNA's collection also raises
        /// ComponentRemoved.
        /// </summary>
        public event EventHandler<GameComponentCollectionEventArgs> ComponentAdded;

        protected override void InsertItem(int index, IGameComponent item)
        {
            CheckNew(item);
            base.InsertItem(index, item);
            ComponentAdded?.Invoke(this, new GameComponentCollectionEventArgs(item));
        }

        private void CheckNew(IGameComponent item)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }
            if (IndexOf(item) >= 0)
            {
                throw new ArgumentException("The component is already in the collection.", "item");
            }
        }
    }

    public class GameServiceContainer : IServiceProvider
    {
        private readonly Dictionary<Type, object> services = new Dictionary<Type, object>();

        public void AddService(Type serviceType, object provider)
        {
            if (serviceType == null)
            {
                throw new ArgumentNullException("serviceType");
            }
            if (provider == null)
            {
                throw new ArgumentNullException("provider");
            }
            if (!serviceType.IsInstanceOfType(provider))
            {
                throw new ArgumentException("The provider is not a " + serviceType.FullName + ".", "provider");
            }
            if (services.ContainsKey(serviceType))
            {
                throw new ArgumentException("A service of type " + serviceType.FullName + " is already registered.", "serviceType");
            }
            services.Add(serviceType, provider);
        }

        public object GetService(Type serviceType)
        {
            if (serviceType == null)
            {
                throw new ArgumentNullException("serviceType");
            }
            object provider;
            return services.TryGetValue(serviceType, out provider) ? provider : null;
        }
    }
}
