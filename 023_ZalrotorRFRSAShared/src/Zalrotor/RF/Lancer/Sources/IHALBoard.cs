using System;

namespace Zalrotor.RF.Lancer.Sources
{
    /// <summary>
    /// Kind of a hardware board.
    /// </summary>
    public enum BoardType
    {
        Digital,
        RF,
        /// <summary>
        /// The spelling is part of the public enum name and must be kept as it stands.
        /// </summary>
        Unitialized,
    }

    /// <summary>
    /// A hardware board and its FPGAs.
    /// </summary>
    public interface IHALBoard
    {
        string Name { get; }
        uint Version { get; }
        BoardType BoardType { get; }
        /// <summary>
        /// The array is exposed alongside AddFPGA, so boards collect their FPGAs incrementally.
        /// </summary>
        IHALFPGA[] FPGAs { get; }
        void AddFPGA(IHALFPGA fpga);
    }

    /// <summary>
    /// An FPGA on a hardware board.
    /// </summary>
    public interface IHALFPGA
    {
        string Name { get; }
        uint Version { get; }
        uint GenerationID { get; }
        /// <summary>
        /// Together with Version and GenerationID, this identifies the loaded FPGA image in the
        /// hardware inventory.
        /// </summary>
        uint ImageDesignator { get; }
    }
}
