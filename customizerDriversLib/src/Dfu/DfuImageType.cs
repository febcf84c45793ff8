namespace customizerDriversLib.Dfu
{
    /// <summary>
    /// The kind of image a memory region holds.
    /// </summary>
    public enum DfuImageType
    {
        Application,
        TurtleFirmware = Application,
        RecoveryBtl,
        ImgBase,
        main = Application,
        qmk = ImgBase,
        tmk = RecoveryBtl
    }
}
