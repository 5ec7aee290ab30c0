/*
 * Wraps a MapEntity as one item of the project items composite; dirty, valid and new state, commit
 * and cancel are all passed straight to the wrapped entity, so MapEntity must be set before any of
 * them is used.
 */
using DRABELIO.Projects;
using DRABELIO.Projects.Entities;

namespace DRABELIO.Composite
{
    public class MrtchildMap : ProjectItemsComposite
    {
        public MrtchildMap(MapEntity map)
        {
            MapEntity = map;
            Icon = "pack://application:,,,/DRABELIO;component/Resources/Graphics/Globe 3.ico";
            // No child collection is created for a map item.
            Children = null;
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

        public override long Key
        {
            get
            {
                // The key is fixed at zero whatever map is wrapped, so every instance reports the
                // same key.
                return 0;
            }
        }


        public override bool IsNew
        {
            get { return  MapEntity.IsNew; }
        }

        public override bool Cancel()
        {
            return MapEntity.Cancel();
        }

        public MapEntity MapEntity { get; set; }
    }
}
