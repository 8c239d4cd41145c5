using System;
using Game.Infrastructure.Injection.ServiceLocator;
using UnityEngine;

namespace Game.Infrastructure.Core.Input
{
    /// <summary>
    /// Service that raises player, hotbar, UI and voice input as events and exposes the current
    /// move vector. It also switches between UI and gameplay input modes.
    /// </summary>
    public interface IInputSystem : IService
    {
        event Action PlayerPausePerformed;
        event Action PlayerInteractStarted;
        event Action PlayerInteractCanceled;
        event Action PlayerUseStarted;
        event Action PlayerUseCanceled;
        event Action PlayerJumpPerformed;
        event Action PlayerRunStarted;
        event Action PlayerRunFinished;
        event Action PlayerCrouchStarted;
        event Action PlayerCrouchFinished;
        event Action PlayerThrowStarted;
        event Action PlayerThrowFinished;
        event Action PlayerBackPerformed;
        event Action PlayerSpecNextPlayerPerformed;
        event Action PlayerSpecPrevPlayerPerformed;
        event Action<int> PlayerChangeCurrentSlotPerformed;

        event Action UIBackPerformed;

        event Action VoiceTalkPerformed;
        event Action VoiceTalkFinished;

        event Action SwitchedToUI;
        event Action SwitchedToGameplay;

        /// <summary>
        /// Polled value rather than an event: the current 2D movement input.
        /// </summary>
        Vector2 MoveDirection { get; }

        void SwitchToUI();
        void SwitchToGameplay();
    }
}
