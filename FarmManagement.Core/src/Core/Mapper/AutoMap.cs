/*
 * Copies a source object into a new object of type T through AutoMapper, building the mapping anew
 * on each call.
 */
using AutoMapper;
using FarmManagement.Core.Mapper;
using FarmManagement.Models;

namespace FarmManagement.Core.Mapper
{
  public class AutoMap
  {
    /// <summary>
    /// The destination type comes first, so Map&lt;Dto, Entity&gt;(entity) returns a Dto.
    /// </summary>
    public static T Map<T, Tsource>(Tsource source)
    {
      var configuration = new MapperConfiguration(cfg =>
      {
        cfg.CreateMap<Tsource, T>();
      });
      var mapper = configuration.CreateMapper();

      return mapper.Map<T>(source);
    }
  }
}
