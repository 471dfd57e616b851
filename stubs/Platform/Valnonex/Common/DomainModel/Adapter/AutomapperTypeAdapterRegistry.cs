// Stand-in for the application platform: the AutoMapper profiles every module registers, in one mapper.
using System.Collections.Generic;
using AutoMapper;

namespace Valnonex.Common.DomainModel.Adapter
{
    public static class AutomapperTypeAdapterRegistry
    {
        private static readonly List<Profile> Profiles = new List<Profile>();
        private static IMapper _mapper;

        /// <summary>Adds a profile (once per profile type); the mapper is rebuilt on next use.</summary>
        public static void RegisterProfile(Profile profile)
        {
            lock (Profiles)
            {
                if (Profiles.Exists(p => p.GetType() == profile.GetType())) return;
                Profiles.Add(profile);
                _mapper = null;
            }
        }

        public static IMapper Mapper
        {
            get
            {
                lock (Profiles)
                {
                    if (_mapper == null)
                    {
                        var profiles = Profiles.ToArray();
                        _mapper = new MapperConfiguration(cfg =>
                        {
                            foreach (var profile in profiles) cfg.AddProfile(profile);
                        }).CreateMapper();
                    }
                    return _mapper;
                }
            }
        }
    }
}
