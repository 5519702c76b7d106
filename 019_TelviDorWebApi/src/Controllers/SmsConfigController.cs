/*
 * Exposes the stored SMS gateway settings and the SMS message templates over HTTP. GetConfig and
 * UpdateConfig both read the first SmsConfig row, so the table is handled as a single settings
 * record, and the update creates that record when none exists. The password is stored through
 * SmsConfig.EncodePassword and returned through SmsConfig.DecodePassword. The template endpoints
 * list every template and edit the text and active flag of an existing one by id.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using TelviDor.Infrastructure.Context;
using TelviDor.Shared.DTO;
using TelviDor.Domain.Entities;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using TelviDor.Shared.Responses;
using System.Linq;

namespace TelviDor.WebApi.Controllers
{
    public class SmsConfigController : BaseController
    {
        private readonly TelviDorDbContext _dbContext;
        public SmsConfigController(TelviDorDbContext dbContext)
        {
            _dbContext = dbContext;
        }

        [HttpGet]
        public async Task<SmsConfigDto> GetConfig()
        {
            var c = await _dbContext.SmsConfig.FirstOrDefaultAsync();
            // Returns null when no settings row has been saved yet.
            if (c == null) return null;
            return new SmsConfigDto()
            {
                Id = c.Id,
                BaseUrl = c.BaseUrl,
                Login = c.Login,
                Password = SmsConfig.DecodePassword(c.PasswordHash),
                Originator = c.Originator,
                IsActive = c.IsActive,
                MaxSmsPerPhonePerHour = c.MaxSmsPerPhonePerHour,
                MaxSmsPerDay = c.MaxSmsPerDay
            };
        }

        [HttpPut]
        public async Task<IActionResult> UpdateConfig([FromBody] SmsConfigDto dto)
        {
            var c = await _dbContext.SmsConfig.FirstOrDefaultAsync();
            // A fresh entity keeps Id 0, which the check below uses to decide whether to insert
            // it.
            if (c == null) c = new SmsConfig();
            c.BaseUrl = dto.BaseUrl;
            c.Login = dto.Login;
            // The password is re-encoded on every update, so the DTO must always carry the full
            // password.
            c.PasswordHash = SmsConfig.EncodePassword(dto.Password);
            c.Originator = dto.Originator;
            c.IsActive = dto.IsActive;
            c.MaxSmsPerPhonePerHour = dto.MaxSmsPerPhonePerHour;
            c.MaxSmsPerDay = dto.MaxSmsPerDay;

            // Only a new row needs Add; a loaded row is already tracked, and SaveChangesAsync
            // writes its edits.
            if (c.Id == 0)
                _dbContext.SmsConfig.Add(c);

            await _dbContext.SaveChangesAsync();
            return Ok(Result.Success);
        }

        [HttpGet("template/all")]
        public async Task<IEnumerable<SmsTemplateDto>> GetAllTemplates()
        {
            return await _dbContext.SmsTemplates.Select(t => new SmsTemplateDto(t.Id, t.Template, t.Type, t.IsActive)).ToListAsync();
        }

        [HttpPut("template/{id}")]
        public async Task<IActionResult> SaveTemplate(int id, UpdateTemplateDto updateTemplateDto)
        {
            // Templates are never created here, so an unknown id gives 404 and Type is never
            // changed.
            var template = await _dbContext.SmsTemplates.FirstOrDefaultAsync(t => t.Id == id);
            if (template == null)
                return NotFound();

            template.Template = updateTemplateDto.Template;
            template.IsActive = updateTemplateDto.IsActive;

            await _dbContext.SaveChangesAsync();

            return Ok(Result.Success);
        }

    }
}
