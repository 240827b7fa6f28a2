/*
 * Keeps a list of builders that subclasses register through AddBuilder. Each conversion request
 * goes to the builder whose view-model and model types both equal the requested types exactly, so
 * a builder for a base type does not serve a derived one. When no builder matches, the call
 * throws.
 */
namespace FarmManagement.Core.ViewBuilder;

public abstract class ViewModelFactory
{
    private readonly List<IViewModelBuilder> builders = new();

    protected void AddBuilder(IViewModelBuilder builder) => builders.Add(builder);

    public async Task<ViewModelT> BuildViewModel<ViewModelT, ModelT>(ModelT model)
    {
        var builder = GetBuilder<ViewModelT, ModelT>();

        if(builder == null)
        {
            throw new InvalidOperationException();
		}
		else
		{
			return await builder.BuildViewModel(model);
		}        
	}

	public async Task<ModelT> BuildModel<ModelT, ViewModelT>(ViewModelT model)
	{
		// The type arguments here come model first, but GetBuilder always takes the view-model
		// type first.
		var builder = GetBuilder<ViewModelT, ModelT>();

		if (builder == null)
		{
            throw new NotImplementedException();
		}
		else
		{
			return await builder.BuildModel(model);
		}
	}

	private IViewModelBuilder<ViewModelT, ModelT> GetBuilder<ViewModelT, ModelT>()
	{
		// The first matching builder wins when two cover the same pair. The cast yields null, and
		// the callers then throw, if the match does not implement the generic interface.
		var builder =
                builders.FirstOrDefault(b => b.ViewModelType == typeof(ViewModelT) &&
                                        b.ModelType == typeof(ModelT));
		return builder as IViewModelBuilder<ViewModelT, ModelT>;
	}
}
