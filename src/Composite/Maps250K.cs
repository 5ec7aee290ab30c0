/*
 * Adapts a MapEntity to the project-items composite by forwarding its dirty, valid, new, commit
 * and cancel state to the wrapped entity, and gives the node a globe icon.
 */
using DRABELIO.Projects.Entities;
using log4net;

namespace DRABELIO.Composite
{
    public class Maps250K : ProjectItemsComposite
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(Maps250K));

        public Maps250K(MapEntity map)
        {
            this.MapEntity = map;
            this.Icon = "pack://application:,,,/DRABELIO;component/Resources/Graphics/Globe 2.ico";
        }

        public override bool IsDirty
        {
            get { return MapEntity.IsDirty; }
        }

        public override bool IsValid
        {
            get { return MapEntity.IsValid; }
        }

        public override bool Commit()
        {
            return MapEntity.Commit();
        }

        /// <summary>
        /// Fixed at zero rather than taken from the entity, so every instance reports the same key.
        /// </summary>
        public override long Key
        {
            get { return 0; }
        }

        public override bool IsNew
        {
            get { return MapEntity.IsNew; }
        }

        public override bool Cancel()
        {
            return MapEntity.Cancel();
        }

        /// <summary>
        /// Every overridden member reads this property, so it must be non-null before any of them
        /// is used.
        /// </summary>
        public MapEntity MapEntity { get; set; }


    }


}
