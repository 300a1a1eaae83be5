using System;
using JigLibX.Collision;

namespace ProjectSandGame.Projectiles
{
    /// <summary>
    /// Handles a projectile's hit.
    /// </summary>
    public delegate void ProjectileCollisionEventHandler(ProjectileCollisionEventArgs e);

    /// <summary>
    /// Which projectile hit, and the contact.
    /// </summary>
    public class ProjectileCollisionEventArgs : EventArgs
    {
        /// <summary>
        /// The projectile's slot.
        /// </summary>
        public int projectileIndex;

        /// <summary>
        /// The contact; PointInfo[0].Position is where the projectile hit.
        /// </summary>
        public CollisionInfo info;

        public ProjectileCollisionEventArgs(int projectileIndex, CollisionInfo info)
        {
            this.projectileIndex = projectileIndex;
            this.info = info;
        }
    }
}
