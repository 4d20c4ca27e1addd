/*
 * Gives every data object a fresh random identifier when created.
 */
using System;

namespace TALDAREN.Controllers.DTO
{
    public abstract class DTOBase
    {
        public Guid ID { get; set; } = Guid.NewGuid();
    }
}
