/*
 * Finds a builder's view-model and model types by reflection. The first interface of the concrete
 * class with exactly two generic arguments supplies them: the first argument is the view model and
 * the second is the model. If no such interface exists, First throws.
 */
namespace FarmManagement.Core.ViewBuilder
{
	public class BaseViewModelBuilder
	{
		public Type ModelType => GetModelType();
		public Type ViewModelType => GetViewModelFirstType();

		private Type GetViewModelFirstType()
		{
			return
				GetType().GetInterfaces().First(i => i.GetGenericArguments().Count() == 2)
					.GetGenericArguments()[0];
		}

		public Type GetModelType()
		{
			return
				GetType().GetInterfaces().First(i => i.GetGenericArguments().Count() == 2)
					.GetGenericArguments()[1];
		}
	}
}
