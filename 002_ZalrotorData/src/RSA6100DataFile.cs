namespace Zalrotor.Data
{
	/// <summary>
	/// Summary description for RSA6100DataFile.
	/// </summary>
	public class RSA6100DataFile : DataFile
	{
		public RSA6100DataFile() : base()
		{
		}

		public static string FileExtension
		{
			get { return "tiq"; }
		}

		/// <summary>
		/// Headers are checked against the product schema instead of the default one.
		/// </summary>
		protected override string SchemaFile
		{
			get	{ return "RSA6100.xsd"; }
		}	// string SchemaFile

		/// <summary>
		/// Supplies the product specific header type so reading and writing use its fields.
		/// </summary>
		protected override DataSetsHeader CreateDataSetsHeader()
		{
			return new RSA6100DataSetsHeader();
		}	// DataSetsHeader CreateDataSetsHeader()
	}	// class RSA6100DataFile : DataFile
}	// namespace Zalrotor.Data
