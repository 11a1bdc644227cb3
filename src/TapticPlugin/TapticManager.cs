/*
 * Defines three strength levels for impact feedback and three outcome kinds for notification
 * feedback.
 */
using UnityEngine;

namespace TapticPlugin
{
    public enum ImpactFeedback
    {
        Light, Medium, Heavy
    }
    public enum NotificationFeedback
    {
        Success, Warning, Error
    }
}
