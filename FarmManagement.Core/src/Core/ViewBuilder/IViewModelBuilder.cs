/*
 * Contracts for converting between a model and its view model asynchronously, with both types
 * exposed for non-generic lookup.
 */
namespace FarmManagement.Core.ViewBuilder;

public interface IViewModelBuilder
{
    Type ModelType { get; }
    Type ViewModelType { get; }
}

public interface IViewModelBuilder<ViewModelType, ModelType> : IViewModelBuilder
{
    Task<ModelType> BuildModel(ViewModelType model);

    Task<ViewModelType> BuildViewModel(ModelType model);
}
