/*
 * Treats TutorialKey values as equal when identical and hashes each by its integer value.
 */
using System.Collections.Generic;

public struct TutorialKeyComparer : IEqualityComparer<TutorialKey>
{
    public bool Equals(TutorialKey x, TutorialKey y)
    {
        return x == y;
    }

    public int GetHashCode(TutorialKey obj)
    {
        return (int)obj;
    }
}
