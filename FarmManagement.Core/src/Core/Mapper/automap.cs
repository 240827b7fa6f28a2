using AutoMapper;
using FarmManagement.Core.Mapper;
using FarmManagement.Models;

namespace FarmManagement.Core.Mapper
{
  public class AutoMap
  {
    public static T Map<T, Tsource>(Tsource source)
    {
      var mapper = new MapperConfiguration(cfg =>
      {
        cfg.CreateMap<Tsource, T>();
      });
      var mapper1 = mapper.CreateMapper();

      var MappedObject = mapper1.Map<T>(source);

      return MappedObject;
    }
  }
}
