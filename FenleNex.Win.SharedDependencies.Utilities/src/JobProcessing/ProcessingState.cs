/*
 * Tracks observers of an on/off signal that is on whenever the consumer count is non-zero, each
 * observer being an Action<bool> held in a Subscription. Every step shares by-ref locals and sets
 * `next` to choose the following step, or sets `exit` and `resume` to leave a guarded region.
 * Before the list, queue and counter are changed, `_gate` is taken with Monitor.Enter(gate, ref
 * lockTaken). Subscribing adds the subscription and queues one notification with the current
 * state. A consumer change queues a notification for every subscription only when the count
 * crosses zero. The Deliver steps dequeue items and call observers, and `_delivering` marks a
 * drain in progress.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace FenleNex.Win.SharedDependencies.Utilities.JobProcessing;

internal sealed partial class ProcessingState
{
    /// <summary>
    /// Shared with Subscription.Dispose, whose steps lock this same object before removing from
    /// `_subscriptions`.
    /// </summary>
    private readonly object _gate = new();
    /// <summary>
    /// Filled by the subscribe path, shrunk by Dispose, and enumerated when the consumer count
    /// crosses zero.
    /// </summary>
    private readonly List<Subscription> _subscriptions = new();
    /// <summary>
    /// First-in first-out. IsAdd records whether consumers were non-zero when the item was queued,
    /// not when it is delivered. For example, a subscription queued at count 0 is delivered false
    /// even if the count has since risen to 1.
    /// </summary>
    private readonly Queue<(Subscription Sub, bool IsAdd)> _pending = new();
    /// <summary>
    /// Only zero against non-zero matters to observers; the exact count decides when that changes.
    /// </summary>
    private int _consumers;
    /// <summary>
    /// DeliverCheckRunning reads this under the gate. DeliverStartLocked sets it, and
    /// DeliverStopLocked and the observer's catch handler clear it.
    /// </summary>
    private bool _delivering;
    private static nint[] _dispatchTable;

    static ProcessingState() => InitializeDispatchTable();

    /// <summary>
    /// Adding and enqueuing inside one lock keeps the list and the queue consistent with each
    /// other. The null return is not the caller's result, because SubscribeDeliver returns the
    /// subscription.
    /// </summary>
    private static IDisposable SubscribeAddLocked(ref int next, ref int exit, ref int resume, Exception exception, ref object scratch, ref Subscription subscription, ref object gate, ref bool lockTaken, Action<bool> observer, ProcessingState state)
    {
        Monitor.Enter(gate, ref lockTaken);
        state._subscriptions.Add(subscription);
        // With two consumers the pair queued is (subscription, true); with none it is
        // (subscription, false).
        state._pending.Enqueue((subscription, state._consumers != 0));
        exit = 4;
        resume = 11;
        return null;
    }
    private static bool IsActiveAcquireGate(ref int next, ref int exit, ref int resume, Exception exception, ref object gate, ref bool lockTaken, ref bool result, ProcessingState state)
    {
        // `lockTaken` is reset before Monitor.Enter, so the later check releases the gate only if
        // Enter actually took it.
        var current = state._gate;
        gate = current;
        bool taken = false;
        lockTaken = taken;
        next = 1;
        return false;
    }
    private static bool IsActiveReadLocked(ref int next, ref int exit, ref int resume, Exception exception, ref object gate, ref bool lockTaken, ref bool result, ProcessingState state)
    {
        Monitor.Enter(gate, ref lockTaken);
        // The count is read under the gate so it is not observed mid-update by
        // ConsumerUpdateLocked.
        bool active = state._consumers != 0;
        result = active;
        exit = 9;
        resume = 5;
        return false;
    }
    private static void ConsumerLeaveLoop(ref int next, ref int exit, ref int resume, Exception exception, ref object gate, ref bool lockTaken, ref List<Subscription>.Enumerator enumerator, ref Subscription subscription, ProcessingState state, bool isAdding)
    {
        exit = 6;
        resume = 24;
    }
    private static IDisposable SubscribeDeliver(ref int next, ref int exit, ref int resume, Exception exception, ref object scratch, ref Subscription subscription, ref object gate, ref bool lockTaken, Action<bool> observer, ProcessingState state)
    {
        // Deliver runs after the initial notification has been queued. The subscription then goes
        // back as the IDisposable whose disposal removes it.
        state.Deliver();
        Subscription created = subscription;
        exit = 0;
        return created;
    }
    private static bool IsActiveReturn(ref int next, ref int exit, ref int resume, Exception exception, ref object gate, ref bool lockTaken, ref bool result, ProcessingState state)
    {
        // The value was captured under the gate and can already be out of date when the caller
        // reads it.
        bool active = result;
        exit = 6;
        return active;
    }
    private static void DeliverStopLocked(ref int next, ref int exit, ref int resume, Exception exception, ref object gate, ref bool lockTaken, ref (Subscription Sub, bool IsAdd) item, ProcessingState state)
    {
        // Clearing the flag lets the next Deliver call start a drain of its own.
        state._delivering = false;
        exit = 4;
        resume = 43;
    }
    private static void DeliverLeaveItem(ref int next, ref int exit, ref int resume, Exception exception, ref object gate, ref bool lockTaken, ref (Subscription Sub, bool IsAdd) item, ProcessingState state)
    {
        exit = 4;
        resume = 32;
    }
    private static void ConsumerAcquireGate(ref int next, ref int exit, ref int resume, Exception exception, ref object gate, ref bool lockTaken, ref List<Subscription>.Enumerator enumerator, ref Subscription subscription, ProcessingState state, bool isAdding)
    {
        var current = state._gate;
        gate = current;
        bool taken = false;
        lockTaken = taken;
        // The gate is copied and `lockTaken` reset before Monitor.Enter, as in the other acquire
        // steps.
        next = 13;
    }
    private static void DeliverSkipExit(ref int next, ref int exit, ref int resume, Exception exception, ref object gate, ref bool lockTaken, ref (Subscription Sub, bool IsAdd) item, ProcessingState state)
    {
        next = 41;
    }
    private static void DeliverAcquireGate(ref int next, ref int exit, ref int resume, Exception exception, ref object gate, ref bool lockTaken, ref (Subscription Sub, bool IsAdd) item, ProcessingState state)
    {
        var current = state._gate;
        gate = current;
        bool taken = false;
        lockTaken = taken;
        next = 26;
    }
    private static void ConsumerMoveFirst(ref int next, ref int exit, ref int resume, Exception exception, ref object gate, ref bool lockTaken, ref List<Subscription>.Enumerator enumerator, ref Subscription subscription, ProcessingState state, bool isAdding)
    {
        // Another subscription gives 1 * -2 + 18 = 16; an empty or exhausted list gives 18.
        int target = (enumerator.MoveNext() ? 1 : 0) * -2 + 18;
        next = target;
    }
    private static bool IsActiveSkipExit(ref int next, ref int exit, ref int resume, Exception exception, ref object gate, ref bool lockTaken, ref bool result, ProcessingState state)
    {
        exit = 10;
        return false;
    }
    private static void DeliverLeaveStart(ref int next, ref int exit, ref int resume, Exception exception, ref object gate, ref bool lockTaken, ref (Subscription Sub, bool IsAdd) item, ProcessingState state)
    {
        exit = 4;
        resume = 39;
    }
    private static void ConsumerDisposeEnumerator(ref int next, ref int exit, ref int resume, Exception exception, ref object gate, ref bool lockTaken, ref List<Subscription>.Enumerator enumerator, ref Subscription subscription, ProcessingState state, bool isAdding)
    {
        // Releases the List<T> enumerator once enumeration ends.
        enumerator.Dispose();
        exit = 4;
    }
    private static void ConsumerLeaveUnchanged(ref int next, ref int exit, ref int resume, Exception exception, ref object gate, ref bool lockTaken, ref List<Subscription>.Enumerator enumerator, ref Subscription subscription, ProcessingState state, bool isAdding)
    {
        exit = 6;
        resume = 24;
    }
    private static bool IsActiveExitLock(ref int next, ref int exit, ref int resume, Exception exception, ref object gate, ref bool lockTaken, ref bool result, ProcessingState state)
    {
        // Runs only on the branch where `lockTaken` showed the gate was entered.
        Monitor.Exit(gate);
        exit = 10;
        return false;
    }
    private static void ConsumerDeliver(ref int next, ref int exit, ref int resume, Exception exception, ref object gate, ref bool lockTaken, ref List<Subscription>.Enumerator enumerator, ref Subscription subscription, ProcessingState state, bool isAdding)
    {
        // Runs after any notifications for the count change have been queued.
        state.Deliver();
        exit = 0;
    }
    private static void ConsumerSkipEnumeration(ref int next, ref int exit, ref int resume, Exception exception, ref object gate, ref bool lockTaken, ref List<Subscription>.Enumerator enumerator, ref Subscription subscription, ProcessingState state, bool isAdding)
    {
        next = 17;
    }
    private static void DeliverCheckRunning(ref int next, ref int exit, ref int resume, Exception exception, ref object gate, ref bool lockTaken, ref (Subscription Sub, bool IsAdd) item, ProcessingState state)
    {
        Monitor.Enter(gate, ref lockTaken);
        int offset;
        // A drain already in progress gives 27; otherwise 28.
        if (state._delivering) offset = 0; else {
            offset = 1;
        }
        int target = offset * 1 + 27;
        next = target;
    }
    private static IDisposable SubscribeCheckLockTaken(ref int next, ref int exit, ref int resume, Exception exception, ref object scratch, ref Subscription subscription, ref object gate, ref bool lockTaken, Action<bool> observer, ProcessingState state)
    {
        int offset;
        if (lockTaken) offset = 0; else {
            offset = 1;
        }
        // An entered gate gives 9, which leads to the release; a gate never taken gives 10.
        int target = offset * 1 + 9;
        next = target;
        return null;
    }
    private static void DeliverExitLock(ref int next, ref int exit, ref int resume, Exception exception, ref object gate, ref bool lockTaken, ref (Subscription Sub, bool IsAdd) item, ProcessingState state)
    {
        Monitor.Exit(gate);
        exit = 1;
    }
    private static void DeliverEndFinally(ref int next, ref int exit, ref int resume, Exception exception, ref object gate, ref bool lockTaken, ref (Subscription Sub, bool IsAdd) item, ProcessingState state)
    {
        exit = 1;
    }
    private static void DeliverCheckDisposed(ref int next, ref int exit, ref int resume, Exception exception, ref object gate, ref bool lockTaken, ref (Subscription Sub, bool IsAdd) item, ProcessingState state)
    {
        // Volatile.Read pairs with the Volatile.Write in DisposeRemoveLocked, so another thread's
        // disposal is seen. Disposed gives 1 * -8 + 40 = 32, the same pair that follows a normal
        // observer call; not disposed gives 40.
        int target = (Volatile.Read(ref item.Sub.Disposed) ? 1 : 0) * -8 + 40;
        next = target;
    }
    private static void DeliverLeaveStop(ref int next, ref int exit, ref int resume, Exception exception, ref object gate, ref bool lockTaken, ref (Subscription Sub, bool IsAdd) item, ProcessingState state)
    {
        exit = 4;
        resume = 43;
    }
    private static void DeliverCheckStartLockTaken(ref int next, ref int exit, ref int resume, Exception exception, ref object gate, ref bool lockTaken, ref (Subscription Sub, bool IsAdd) item, ProcessingState state)
    {
        int offset;
        if (lockTaken) offset = 0; else {
            offset = 1;
        }
        // An entered gate gives 37; otherwise 38.
        int target = offset * 1 + 37;
        next = target;
    }
    private static void DeliverCheckLoopLockTaken(ref int next, ref int exit, ref int resume, Exception exception, ref object gate, ref bool lockTaken, ref (Subscription Sub, bool IsAdd) item, ProcessingState state)
    {
        int offset;
        if (lockTaken) offset = 0; else {
            offset = 1;
        }
        // An entered gate gives 30; otherwise 31.
        int target = offset * 1 + 30;
        next = target;
    }
    private static void DeliverReturn(ref int next, ref int exit, ref int resume, Exception exception, ref object gate, ref bool lockTaken, ref (Subscription Sub, bool IsAdd) item, ProcessingState state)
    {
        exit = 0;
    }
    private static void ConsumerEndFinally(ref int next, ref int exit, ref int resume, Exception exception, ref object gate, ref bool lockTaken, ref List<Subscription>.Enumerator enumerator, ref Subscription subscription, ProcessingState state, bool isAdding)
    {
        exit = 4;
    }
    private static bool IsActiveCheckLockTaken(ref int next, ref int exit, ref int resume, Exception exception, ref object gate, ref bool lockTaken, ref bool result, ProcessingState state)
    {
        int offset;
        if (lockTaken) offset = 0; else {
            offset = 1;
        }
        // An entered gate gives 3; otherwise 4.
        int target = offset * 1 + 3;
        next = target;
        return false;
    }
    private static IDisposable SubscribeExitLock(ref int next, ref int exit, ref int resume, Exception exception, ref object scratch, ref Subscription subscription, ref object gate, ref bool lockTaken, Action<bool> observer, ProcessingState state)
    {
        Monitor.Exit(gate);
        exit = 3;
        return null;
    }
    private static void DeliverInvokeObserver(ref int next, ref int exit, ref int resume, Exception exception, ref object gate, ref bool lockTaken, ref (Subscription Sub, bool IsAdd) item, ProcessingState state)
    {
        // The observer runs without the gate. An exception thrown here clears the delivering flag
        // before it leaves, so a later drain delivers the items still queued.
        try
        {
            // The observer gets the state recorded when the item was queued.
            item.Sub.Observer(item.IsAdd);
        }
        catch
        {
            lock (state._gate) state._delivering = false;
            throw;
        }
        // After a normal return the step leaves with the same `exit` and `resume` pair used by
        // DeliverLeaveItem.
        exit = 4;
        resume = 32;
    }
    private static void DeliverExitLoopLock(ref int next, ref int exit, ref int resume, Exception exception, ref object gate, ref bool lockTaken, ref (Subscription Sub, bool IsAdd) item, ProcessingState state)
    {
        Monitor.Exit(gate);
        exit = 1;
    }
    private static void DeliverStartLocked(ref int next, ref int exit, ref int resume, Exception exception, ref object gate, ref bool lockTaken, ref (Subscription Sub, bool IsAdd) item, ProcessingState state)
    {
        // Set under the gate, so a concurrent DeliverCheckRunning sees the drain as taken.
        state._delivering = true;
        exit = 4;
        resume = 32;
    }
    private static void DeliverDequeueLocked(ref int next, ref int exit, ref int resume, Exception exception, ref object gate, ref bool lockTaken, ref (Subscription Sub, bool IsAdd) item, ProcessingState state)
    {
        Monitor.Enter(gate, ref lockTaken);
        // Queue.TryDequeue reports an empty queue by returning false instead of throwing. A
        // dequeued item gives 35; an empty queue gives 34.
        int target = (state._pending.TryDequeue(out item) ? 1 : 0) * 1 + 34;
        next = target;
    }
    private static void ConsumerUpdateLocked(ref int next, ref int exit, ref int resume, Exception exception, ref object gate, ref bool lockTaken, ref List<Subscription>.Enumerator enumerator, ref Subscription subscription, ProcessingState state, bool isAdding)
    {
        Monitor.Enter(gate, ref lockTaken);
        bool wasActive = state._consumers != 0;
        // `isAdding` true adds one consumer, and false removes one.
        state._consumers = state._consumers + (isAdding ? 1 : -1);
        // Going from 0 to 1 or from 1 to 0 changes activity and gives 14; going from 1 to 2 or
        // from 2 to 1 does not and gives 1 * 6 + 14 = 20.
        int target = ((wasActive == (state._consumers != 0)) ? 1 : 0) * 6 + 14;
        next = target;
    }
    private static void DeliverSkipLoopExit(ref int next, ref int exit, ref int resume, Exception exception, ref object gate, ref bool lockTaken, ref (Subscription Sub, bool IsAdd) item, ProcessingState state)
    {
        exit = 1;
    }
    private static void ConsumerStartEnumeration(ref int next, ref int exit, ref int resume, Exception exception, ref object gate, ref bool lockTaken, ref List<Subscription>.Enumerator enumerator, ref Subscription subscription, ProcessingState state, bool isAdding)
    {
        // A List<T> enumerator throws from MoveNext if the list changes during enumeration.
        // Subscribe and Dispose change the list only after Monitor.Enter on this same gate.
        List<Subscription>.Enumerator started = state._subscriptions.GetEnumerator();
        enumerator = started;
        next = 15;
    }
    private static void ConsumerCheckLockTaken(ref int next, ref int exit, ref int resume, Exception exception, ref object gate, ref bool lockTaken, ref List<Subscription>.Enumerator enumerator, ref Subscription subscription, ProcessingState state, bool isAdding)
    {
        int offset;
        if (lockTaken) offset = 0; else {
            offset = 1;
        }
        // An entered gate gives 22; otherwise 23.
        int target = offset * 1 + 22;
        next = target;
    }
    private static void DeliverAcquireLoopGate(ref int next, ref int exit, ref int resume, Exception exception, ref object gate, ref bool lockTaken, ref (Subscription Sub, bool IsAdd) item, ProcessingState state)
    {
        var current = state._gate;
        gate = current;
        bool taken = false;
        lockTaken = taken;
        // Each pass of the dequeue loop takes the gate afresh, so other threads can subscribe or
        // queue items between observer calls.
        next = 33;
    }
    private static IDisposable SubscribeSkipExit(ref int next, ref int exit, ref int resume, Exception exception, ref object scratch, ref Subscription subscription, ref object gate, ref bool lockTaken, Action<bool> observer, ProcessingState state)
    {
        exit = 3;
        return null;
    }
    private static void ConsumerEnqueueCurrent(ref int next, ref int exit, ref int resume, Exception exception, ref object gate, ref bool lockTaken, ref List<Subscription>.Enumerator enumerator, ref Subscription subscription, ProcessingState state, bool isAdding)
    {
        Subscription current = enumerator.Current;
        subscription = current;
        // Every subscription gets an item carrying the new state. For example, after 0 to 1, each
        // gets (subscription, true).
        state._pending.Enqueue((subscription, state._consumers != 0));
        // The targets match ConsumerMoveFirst: 16 while more subscriptions remain, and 18 once the
        // list is exhausted.
        int target = (enumerator.MoveNext() ? 1 : 0) * -2 + 18;
        next = target;
    }
    private static void ConsumerExitLock(ref int next, ref int exit, ref int resume, Exception exception, ref object gate, ref bool lockTaken, ref List<Subscription>.Enumerator enumerator, ref Subscription subscription, ProcessingState state, bool isAdding)
    {
        Monitor.Exit(gate);
        exit = 4;
    }
    private sealed partial class Subscription : IDisposable
    {
        /// <summary>
        /// The state whose gate and subscription list the Dispose steps use.
        /// </summary>
        private ProcessingState _owner;
        /// <summary>
        /// Called with the queued IsAdd value during delivery.
        /// </summary>
        internal readonly Action<bool> Observer;
        /// <summary>
        /// Written with Volatile.Write under the gate and read with Volatile.Read when a queued
        /// item is checked.
        /// </summary>
        internal bool Disposed;
        private static nint[] _dispatchTable;

        static Subscription() => InitializeDispatchTable();

        private static void DisposeExitLock(ref int next, ref int exit, ref int resume, Exception exception, ref object gate, ref bool lockTaken, Subscription subscription)
        {
            Monitor.Exit(gate);
            exit = 8;
        }
        private static void DisposeEndFinally(ref int next, ref int exit, ref int resume, Exception exception, ref object gate, ref bool lockTaken, Subscription subscription)
        {
            exit = 8;
        }
        private static void DisposeRemoveLocked(ref int next, ref int exit, ref int resume, Exception exception, ref object gate, ref bool lockTaken, Subscription subscription)
        {
            Monitor.Enter(gate, ref lockTaken);
            // The flag is set before removal and within the same lock. Items still in `_pending`
            // for this subscription then reach the disposed branch of DeliverCheckDisposed.
            Volatile.Write(ref subscription.Disposed, true);
            // List.Remove returns false if the subscription is no longer in the list, so disposing
            // twice leaves the list unchanged.
            subscription._owner._subscriptions.Remove(subscription);
            exit = 10;
            resume = 6;
        }
        private static void DisposeAcquireGate(ref int next, ref int exit, ref int resume, Exception exception, ref object gate, ref bool lockTaken, Subscription subscription)
        {
            var current = subscription._owner._gate;
            gate = current;
            bool taken = false;
            lockTaken = taken;
            // As elsewhere, `lockTaken` starts false so the release depends on Monitor.Enter
            // having taken the gate.
            next = 2;
        }
        private static void DisposeCheckLockTaken(ref int next, ref int exit, ref int resume, Exception exception, ref object gate, ref bool lockTaken, Subscription subscription)
        {
            int offset;
            if (lockTaken) offset = 0; else {
                offset = 1;
            }
            // An entered gate gives 4; otherwise 5.
            int target = offset * 1 + 4;
            next = target;
        }
        private static void DisposeReturn(ref int next, ref int exit, ref int resume, Exception exception, ref object gate, ref bool lockTaken, Subscription subscription)
        {
            exit = 0;
        }
    }
}
