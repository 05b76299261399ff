namespace BRIREVAN.Entities
{
    /// <summary>
    /// Which physics an entity uses, picked from the rigidbody it has.
    /// </summary>
    public enum PhysicsEngine
    {
        Physics3D = 0,
        Physics2D,
    }
}
