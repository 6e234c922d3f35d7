/*
 * Serializable pair of target kind and identifier, compared by both fields so equal pairs match in
 * lists and hashed collections.
 */
using UnityEngine;

[System.Serializable]
public class StatusTarget
{
    public StatusTargetType targetType;
    public string identifier;

    public StatusTarget(StatusTargetType targetType, string identifier)
    {
        this.targetType = targetType;
        this.identifier = identifier;
    }

    public override bool Equals(object obj)
    {
        StatusTarget other = obj as StatusTarget;
        if (other == null)
        {
            return false;
        }
        return targetType == other.targetType && identifier == other.identifier;
    }

    public override int GetHashCode()
    {
        // Hashes the same two fields that Equals compares, so equal targets hash equally.
        return (targetType, identifier).GetHashCode();
    }
}
