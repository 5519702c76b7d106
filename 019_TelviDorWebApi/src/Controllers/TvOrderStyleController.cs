/*
 * Serves and saves the control style record for each TV type, keeping an uploaded sound file in
 * step with the stored row and pushing every saved style to all SignalR clients as "StyleUpdated".
 * Reading returns the first style whose type matches. Saving maps the DTO, carries over the stored
 * sound path, swaps the sound file only when the client flags a change, then writes the row and
 * broadcasts it.
 */
using TelviDor.Domain.Entities;
using TelviDor.Infrastructure.Context;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Responses;
using TelviDor.WebApi.Hubs;
using TelviDor.WebApi.Services.TvSound;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.SignalR;
using Microsoft.EntityFrameworkCore;

namespace TelviDor.WebApi.Controllers
{
    [ApiController]
    [Route("/api/v1/tv-style")]
    public class TvOrderStyleController : ControllerBase
    {
        private readonly TelviDorDbContext _dbContext;
        private readonly IHubContext<CommonHub> _context;
        private readonly ITVSoundManager _tVSoundManager;

        public TvOrderStyleController(TelviDorDbContext dbContext, IHubContext<CommonHub> context,
            ITVSoundManager tVSoundManager)
        {
            _dbContext = dbContext;
            _context = context;
            _tVSoundManager = tVSoundManager;
        }

        [HttpGet("{type}")]
        public async Task<TvControlsStyle> GetTvOrderStyle(TvType type)
        {
            // Yields null when no row has this type.
            var res = await _dbContext.TvControlsStyle.FirstOrDefaultAsync(x => x.TvType == type);
            return res;
        }

        [HttpPut]
        public async Task<IActionResult> SaveTvOrderStyle([FromBody] TvControlStyleDto dto)
        {
            var style = dto.Map();
            // Read without tracking so that the later Update of the mapped entity with the same Id
            // does not clash with an already tracked instance.
            var lastTvControlsStyle = await _dbContext.TvControlsStyle.AsNoTracking().FirstOrDefaultAsync(x => x.Id == style.Id);
            // The DTO carries sound bytes rather than a path, so the stored path is kept unless
            // the sound is flagged as changed; with no stored row it starts as null.
            style.SoundPath = lastTvControlsStyle?.SoundPath;
            if (dto.SoundChanged)
            {
                // The old file is removed first, so a change flag sent with empty bytes clears the
                // sound entirely.
                if (!string.IsNullOrWhiteSpace(lastTvControlsStyle?.SoundPath))
                {
                    _tVSoundManager.DeleteSound(lastTvControlsStyle.SoundPath);
                    style.SoundPath = null;
                }
                if (dto.SoundBytes != null && dto.SoundBytes.Any())
                {
                    style.SoundPath = _tVSoundManager.SaveSound(dto.SoundBytes);
                }
            }
            // Update marks every column as modified, so every field comes from the DTO mapping
            // except SoundPath.
            _dbContext.TvControlsStyle.Update(style);
            await _dbContext.SaveChangesAsync();
            // Sent only after the commit, so clients receive styles that are already persisted.
            await _context.Clients.All.SendAsync("StyleUpdated", style);
            
            return Ok();
        }
    }
}
