namespace ACS_Parking.Commons.VideoRecognition
{
    /// <summary>
    /// What a hand-controlled gate command does.
    /// </summary>
    public enum OpenGateType
    {
        /// <summary>
        /// No command.
        /// </summary>
        None = 0,

        /// <summary>
        /// Raise the barrier.
        /// </summary>
        手控抬闸 = 1,

        /// <summary>
        /// Lower the barrier.
        /// </summary>
        手控落闸 = 2,

        /// <summary>
        /// Stop the barrier.
        /// </summary>
        手控道闸_停止 = 3,

        /// <summary>
        /// Hold the barrier up.
        /// </summary>
        手控道闸_吸闸 = 4
    }
}
