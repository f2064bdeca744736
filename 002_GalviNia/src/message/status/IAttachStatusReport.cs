namespace GalviNia.message.status
{
    /// <summary>
    /// Interface que define métodos para anexar um relatorio de status.
    /// </summary>
    public interface IAttachStatusReport
    {
        /// <summary>
        /// Propriedade que armazena o id. do relatório de status.
        /// </summary>
        int? StatusReportID { get; set; }
        /// <summary>
        /// Metódo que anexa um relatório de status a uma mensagem SMS.
        /// </summary>
        /// <param name="report">Relatorio a ser anexado.</param>
        void attach(StatusReport report);
    }
}
