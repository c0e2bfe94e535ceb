/// <summary>
/// Land animal: wanders, swims and jumps over blocks like the enemy, but never attacks.
/// </summary>
public class Animal_AI : Animal_Enemy_AI
{
    void Awake()
    {
        // A negative reach is never met by a distance, so the attack never starts.
        attackDistance = -1;
    }
}
