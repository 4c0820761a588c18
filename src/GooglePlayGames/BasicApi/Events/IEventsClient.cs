namespace GooglePlayGames.BasicApi.Events
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Handle to the events services.
    /// </summary>
    public interface IEventsClient
    {
        /// <summary>
        /// Asynchronously retrieves the list of all of the user's events.
        /// </summary>
        /// <remarks> To load the updated event value, call this method again.
        /// </remarks>
        /// <param name="source">Data source to use when fetching the event.
        /// </param>
        /// <param name="callback">Callback for when the fetch operation
        /// completes.  Note that the status may be valid, while there
        /// may be no events registered.</param>
        void FetchAllEvents(DataSource source,
                            Action<ResponseStatus, List<IEvent>> callback);

        /// <summary>
        /// Asynchronously retrieves the Event representing the specified event
        /// ID.
        /// </summary>
        /// <remarks>To load the updated event value, call this method again.
        /// </remarks>
        /// <param name="source">Data source to use when fetching the event.
        /// </param>
        /// <param name="eventId">The event ID to obtain.</param>
        /// <param name="callback">Callback for when the fetch operation
        /// completes.</param>
        void FetchEvent(DataSource source,
                        string eventId,
                        Action<ResponseStatus, IEvent> callback);

        /// <summary>
        /// Increments a player's progress in an event.
        /// </summary>
        /// <param name="eventId">Event to increment.</param>
        /// <param name="stepsToIncrement">Number of steps to increment the
        /// event by.</param>
        void IncrementEvent(string eventId, uint stepsToIncrement);
    }
}
