namespace customizerDriversLib.Dfu
{
    /// <summary>
    /// The kind of image a memory region holds.
    /// </summary>
    public enum DfuImageType
    {
        Application,
        TurtleFirmware,
        RecoveryBtl,
        ImgBase,
        main,
        qmk,
        tmk
    }
}
