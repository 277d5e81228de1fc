namespace MaintenanceSoft.NetworkCom
{
    /// <summary>
    /// Reachability check contract; results arrive through IPingControlRequired rather than as
    /// return values.
    /// </summary>
    public interface IPingControlProvided
    {
        /// <summary>
        /// Pingの必要インターフェースの設定
        /// </summary>
        void SetRequiredInterface(IPingControlRequired pingControlRequired);

        /// <summary>
        /// Pingの実行
        /// </summary>
        void Start(string ipAddress);
        /// <summary>
        /// Timeout is given as an int; its unit is set by the implementation.
        /// </summary>
        void Start(string ipAddress, int timeout);

        /// <summary>
        /// Pingの中止
        /// </summary>
        void Cancel();
    }
}
