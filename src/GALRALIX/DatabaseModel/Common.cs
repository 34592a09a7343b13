namespace GALRALIX.DatabaseModel
{
	/// <summary>
	/// The process-wide state of the old case format: the open model, its data tree, its view and
	/// the service (edition) whose encoding and extension the format uses.
	/// </summary>
	public static class Common
	{
		private static Model model_ = null;
		private static Data data_ = null;
		private static View view_ = null;
		private static global::Model.Data.ServiceEnum service_ = global::Model.Data.ServiceEnum.None;

		/// <summary>
		/// Creates the model, the data and the view once, in that order; the view subscribes to
		/// the model's events. Later calls keep what is there, so an old case that is open stays
		/// open.
		/// </summary>
		public static void Init()
		{
			if (model_ == null)
				model_ = new Model();
			if (data_ == null)
				data_ = new Data();
			if (view_ == null)
				view_ = new View();
		}

		public static Model Model
		{
			get { return model_; }
			set { model_ = value; }
		}

		public static Data Data
		{
			get { return data_; }
			set { data_ = value; }
		}

		public static View View
		{
			get { return view_; }
			set { view_ = value; }
		}

		public static global::Model.Data.ServiceEnum Service
		{
			get { return service_; }
			set { service_ = value; }
		}
	}
}
