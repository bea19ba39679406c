using ZalreRen.Library.Dtos;
using System.Threading.Tasks;

namespace ZalreRen.Library.Contracts
{
    public interface IValviviaCamService
    {
        /// <summary>
        /// Input and output are different types: ValviviaCamInfo goes in, ValviviaCam comes out.
        /// </summary>
        Task<ValviviaCam> PostValviviaCamAsync(ValviviaCamInfo valviviaCamInfo);
    }
}
