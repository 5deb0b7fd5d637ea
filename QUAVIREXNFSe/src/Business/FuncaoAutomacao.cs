/*
 * Runs the RPS-to-NFSe workflow across the input, output, receipt and NFSe folders and the
 * database. MontaListaRPSXml scans the input folder and fills ListaDeNotasProcessar. CriaEnvelope
 * then reads that list by index: it signs each RPS, re-signs and validates the growing batch, and
 * leaves a signed lote-N-ass.xml with its Lote and RPS records. EnviaEnvelope sends that file
 * either asynchronously, which leaves the batch Pendente with a protocol, or synchronously, which
 * stores the NFSe results at once. ProcessaLotesPendentes later polls the Pendente batches through
 * ConsultaSituacaoLote, while cancellation, printing, substitution refresh and abort work from
 * database status codes. Caught failures are logged through GravaLog, and failing input files are
 * renamed with an ERRO prefix.
 */
using System;
using System.Collections;
using System.IO;
using System.Xml;
using System.Windows.Forms;
using Microsoft.Reporting.WinForms;
using QUAVIREX.Lince;
using QUAVIREX.NFSe;
using QUAVIREX.NFSe.SchemasXML;


namespace QUAVIREX.NFSe.Business
{
	/// <summary>
	/// Esta classe deve ser usada pela aplicação cliente como interface com as funções do sistema
	/// </summary>
	public class FuncaoAutomacao
	{
		/// <summary>
		/// Every file name in the input folder that fits the RPS naming pattern; MontaListaRPSXml
		/// rebuilds it on each call.
		/// </summary>
		public ArrayList ListaDeNotasVisualizar;
		/// <summary>
		/// The subset of ListaDeNotasVisualizar that has no matching RPS record; CriaEnvelope
		/// indexes it directly, so MontaListaRPSXml must run before CriaEnvelope.
		/// </summary>
		public ArrayList ListaDeNotasProcessar;
		
		//------------------------------------------------------------------------------
		// GENERAL PROCEDURES FOR FILE / FOLDER MANIPULATION
		//------------------------------------------------------------------------------
		
		/// <summary>
		/// Monta uma lista com os números de todos os RPS encontrados na pasta de entrada
		/// </summary>
		public void MontaListaRPSXml()
		{
			DirectoryInfo pastaEntrada = null;
			
			// Both lists are replaced rather than cleared, so entries from a previous scan never
			// carry over.
			ListaDeNotasVisualizar = new ArrayList();
			ListaDeNotasProcessar = new ArrayList();
			
			// TrimStart set that turns zero-padded fields into plain values, e.g.
			// "000000000001234" becomes "1234"; an all-zero or blank field becomes an empty
			// string.
			char[] eliminaZeros={' ','0'};

			//Abre a pasta de trabalho para leitura, caso não encontre, cria--a
			if (!Directory.Exists(Program.oParam.pastaEntrada))
			{
				 // A missing input folder is created, so the scan below just finds no files
				 // instead of throwing.
				 pastaEntrada = Directory.CreateDirectory(Program.oParam.pastaEntrada); 
			}
			else	
			{
				pastaEntrada = new DirectoryInfo(Program.oParam.pastaEntrada);
			}

			if (pastaEntrada != null)
			{
				string nomeRPS;
				string RPSAssinado;

				// Signed copies (ass...) and parked failures (ERRO...) no longer start with RPS,
				// so this pattern leaves them out.
				foreach (FileInfo fileInfo in pastaEntrada.GetFiles("RPS*.xml"))
				{
					// 27 characters is "RPS" (3) + a 15-digit number + a 5-digit series + ".xml"
					// (4); names of any other length are ignored.
					if (fileInfo.Name.Length == 27)
					{
						// Rebuilding the name with a literal "RPS" prefix lets the Replace below
						// strip it even when the file system matched the prefix in a different
						// letter case.
						nomeRPS = "RPS" + fileInfo.Name.Substring(3);
						ListaDeNotasVisualizar.Add(nomeRPS);
			
						RPSAssinado = nomeRPS;
			
						// For RPS00000000000123400001.xml this leaves "00000000000123400001": the
						// first 15 digits give number "1234" and the last 5 give series "1".
						RPSAssinado = RPSAssinado.Replace("RPS","").Replace(".xml","");
						RPSQry tbRPSQry = new RPSQry();
						//Number -> 15 digitos
						tbRPSQry.numeroRPS = RPSAssinado.Substring(0,15).TrimStart(eliminaZeros);
						//Series -> 5 digitos
						tbRPSQry.serieRPS = (RPSAssinado.Substring(15)).TrimStart(eliminaZeros);
						
						// The lookup is scoped to the configured company and the RPSNaFila flag;
						// only names that return no records go on to ListaDeNotasProcessar.
						tbRPSQry.empresa = Program.oParam.empresa;
						tbRPSQry.RPSNaFila = true;
						ArrayList ocorrencias = (ArrayList) RPSDAL.Instance.GetInstances(tbRPSQry, Program.globalManager);
						if (ocorrencias.Count == 0)
							ListaDeNotasProcessar.Add(nomeRPS);
					}
				}
			}
		}
		
		
		//------------------------------------------------------------------------------
		// PROCEDURES FOR FILE MONITORING 
		//------------------------------------------------------------------------------
		
		/// <summary>
		/// Cria um envelope com os RPS da lista de notas a processar
		/// O arquivo de envelope é salvo na pasta de saida 
		/// </summary>
		/// <param name="QtdeRPSLote">Quantidade de RPS do lote</param>
		/// <param name="Modo">Modo de processamento dos Lotes</param>
		public void CriaEnvelope(int QtdeRPSLote,TipoModoComunicacao Modo)
		{
			// Receives AssinaLote's result code; it stays 0 unless an RPS reaches the
			// batch-signing step.
			int CodigoDoResultado = 0;
			
			try
			{
				int numeroLote = 0;
				int i;

                // Next free slot in the batch's ListaRps. It advances only after an RPS is fully
                // accepted, so the next RPS reuses a rejected RPS's slot.
                int indiceRPS = 0;
                char[] eliminaZeros = { ' ', '0' };

                // Decides at the end whether a signed batch file is produced or an empty Invalido
                // Lote record is saved instead.
                bool loteEnviado = false;


                tcRps rps = null;
				XmlDocument documentoXML = new XmlDocument();
				// With no resolver, documentoXML fetches no external DTDs or entities when it
				// loads the RPS and batch files below.
				documentoXML.XmlResolver = null;

				LoteQry tbLoteQry = new LoteQry();
				RPSQry tbRPSQry = new RPSQry();

				tbLoteQry.empresa = Program.oParam.empresa;
				tbRPSQry.empresa = Program.oParam.empresa;

				// The value GetMax returns is used as is for this batch's file names, its Id and
				// every RPS record saved below.
				numeroLote = LoteDAL.Instance.GetMax(tbLoteQry, Program.globalManager);

				// Name of the signed temporary batch. It is "tmp-lote-N.xml" with "lote-" replaced
				// by "ass-lote-", the pair AssinaLote passes to AssinaXML; for batch 7 it is
				// tmp-ass-lote-7.xml.
				string loteAssTmp = "tmp-ass-lote-" + numeroLote + ".xml";
                // The final unsigned batch file, which is signed at the end into lote-N-ass.xml.
                string lote = "lote-" + numeroLote + ".xml";

                EnviarLoteRpsEnvio enviarLoteEnvio = new EnviarLoteRpsEnvio();
                GerarNfseEnvio gerarNfseEnvio = new GerarNfseEnvio();

                // Asynchronous mode fills an EnviarLoteRpsEnvio and synchronous mode a
                // GerarNfseEnvio; only the one matching Modo is used for the rest of the method.
                if (Modo == TipoModoComunicacao.Assinc)
				{
                    #region Criando o propriedade para assincrono
					enviarLoteEnvio.LoteRps = new tcLoteRps();
					enviarLoteEnvio.LoteRps.NumeroLote = numeroLote.ToString();
					// Capacity for 50 accepted RPS in an asynchronous batch.
					enviarLoteEnvio.LoteRps.ListaRps = new tcRps[50];
					// The Id is the company value followed by the batch number, e.g. company "ABC"
					// and batch 7 give "ABC7".
					enviarLoteEnvio.LoteRps.Id = Program.oParam.empresa + numeroLote.ToString();
					enviarLoteEnvio.LoteRps.Cnpj = Program.oParam.empresa;
					enviarLoteEnvio.LoteRps.InscricaoMunicipal = Program.oParam.iMunicipal;
					enviarLoteEnvio.LoteRps.versao = Program.versaoDados;
                    #endregion
                }
                else
				{
                    #region Criando o propriedade para sincrono
					gerarNfseEnvio.LoteRps = new tcLoteRps3();
					gerarNfseEnvio.LoteRps.NumeroLote = numeroLote.ToString();
					// A synchronous GerarNfse batch has room for only 3 accepted RPS.
					gerarNfseEnvio.LoteRps.ListaRps = new tcRps[3];
					gerarNfseEnvio.LoteRps.Id = Program.oParam.empresa + numeroLote.ToString();
					gerarNfseEnvio.LoteRps.Cnpj = Program.oParam.empresa;
					gerarNfseEnvio.LoteRps.InscricaoMunicipal = Program.oParam.iMunicipal;
					gerarNfseEnvio.LoteRps.versao = Program.versaoDados;
                    #endregion
                }
				
				// Walks the first QtdeRPSLote names of ListaDeNotasProcessar, so the list must
				// hold at least that many entries; an out-of-range index throws into the outer
				// catch.
				for ( i = 0, indiceRPS = 0 ; i < QtdeRPSLote; i++) 
				{
					string RPSStr = ListaDeNotasProcessar[i].ToString();
					string sRPSAssinado = RPSStr.Replace("RPS","").Replace(".xml","");
				
					// Starts as Validado and is overwritten by each later step; whatever value it
					// holds at the end of the iteration is saved on the RPS record.
					var codigoSituacaoRPS = TipoCodigoSituacaoRPS.Validado;
					var errosValidacaoXML = "";

					// One RPS record is built per file and saved at the bottom of the loop
					// whatever the outcome, unless the size limit breaks out of the loop first.
					var tbRPS = new RPS();
					//Number -> 15 digitos
					tbRPS.numeroRPS = sRPSAssinado.Substring(0,15).TrimStart(eliminaZeros);
					//Series -> 5 digitos
					tbRPS.serieRPS = (sRPSAssinado.Substring(15)).TrimStart(eliminaZeros);

					tbRPS.empresa = Program.oParam.empresa;
					tbRPS.numeroLote = numeroLote;
					tbRPS.errosValidacaoXML = errosValidacaoXML;
					tbRPS.codigoSituacao = codigoSituacaoRPS;

					try
					{
						// Deserializing as tcRps is the first validity check; a file that cannot
						// be read this way never reaches signing.
						rps = (tcRps)NFSeServicos.CarregaXML_HD(Program.oParam.pastaEntrada + RPSStr, typeof(tcRps));
					}
					catch
					{
						codigoSituacaoRPS = TipoCodigoSituacaoRPS.XMLForaDaEspecificacao;

						// The original is renamed to ERRO<code>_<name>, and the final else below
						// reads that file back to store its raw text on the record.
						if (File.Exists(Program.oParam.pastaEntrada + RPSStr))
							File.Move(Program.oParam.pastaEntrada + RPSStr, Program.oParam.pastaEntrada + "ERRO" + ((int)codigoSituacaoRPS) + "_" + RPSStr);
					}

					if (codigoSituacaoRPS == TipoCodigoSituacaoRPS.Validado)
					{
						// Re-saving the deserialized object rewrites the file in the serializer's
						// own layout before it is signed.
						NFSeServicos.SalvaXML(Program.oParam.pastaEntrada + RPSStr, rps);

						// AssinaRPS sets codigoSituacao from the signer's result, and on any
						// failure it has already parked the original under an ERRO name.
						AssinaRPS(RPSStr, ref codigoSituacaoRPS, ref errosValidacaoXML);
                        if (codigoSituacaoRPS == TipoCodigoSituacaoRPS.Validado)
                        {
                            tcRps rpsAssinado = null;
                            // Name of the signed copy that the signing step writes next to the
                            // original.
                            string assRPS = "ass" + RPSStr;

                            try
                            {
                                // Reloading the signed copy checks that it still deserializes and
                                // gives the object that goes into the batch.
                                rpsAssinado = (tcRps)NFSeServicos.CarregaXML_HD(Program.oParam.pastaEntrada + assRPS, typeof(tcRps));
                            }
                            catch
                            {
                                codigoSituacaoRPS = TipoCodigoSituacaoRPS.XMLForaDaEspecificacao;

                                if (File.Exists(Program.oParam.pastaEntrada + RPSStr))
                                    File.Move(Program.oParam.pastaEntrada + RPSStr, Program.oParam.pastaEntrada + "ERRO" + ((int)codigoSituacaoRPS) + "_" + RPSStr);
                            }


                            if (codigoSituacaoRPS == TipoCodigoSituacaoRPS.Validado)
                            {
                                // Number and series are read from inside the signed XML and
                                // trimmed like the file name, so "0001234" in the XML still
                                // matches the file-name number "1234".
                                string numeroRPSXML = rpsAssinado.InfRps.IdentificacaoRps.Numero.TrimStart(eliminaZeros);
                                string serieRPSXML = rpsAssinado.InfRps.IdentificacaoRps.Serie.TrimStart(eliminaZeros);

                                // A file whose name disagrees with its content is rejected as
                                // NomeArquivoNaoConfere and kept out of the batch.
                                if (tbRPS.numeroRPS != numeroRPSXML || tbRPS.serieRPS != serieRPSXML)
                                {
                                    codigoSituacaoRPS = TipoCodigoSituacaoRPS.NomeArquivoNaoConfere;
                                }
                                else
                                {
                                    if (Modo == TipoModoComunicacao.Assinc)
                                    {
                                        // The RPS is placed tentatively, and QuantidadeRps counts
                                        // it, so the batch is serialized with this RPS included.
                                        enviarLoteEnvio.LoteRps.ListaRps.SetValue(rpsAssinado, indiceRPS);
                                        enviarLoteEnvio.LoteRps.QuantidadeRps = indiceRPS + 1;
                                    }
                                    else
                                    {
                                        gerarNfseEnvio.LoteRps.ListaRps.SetValue(rpsAssinado, indiceRPS);
                                        gerarNfseEnvio.LoteRps.QuantidadeRps = indiceRPS + 1;
                                    }

                                    // The whole batch so far is saved, signed and validated again
                                    // for every added RPS. This catches an invalid RPS on its own
                                    // and lets the signed size be measured with it in place.
                                    if (Modo == TipoModoComunicacao.Assinc)
                                        NFSeServicos.SalvaXML(Program.oParam.pastaSaida + "tmp-lote-" + numeroLote + ".xml", enviarLoteEnvio);
                                    else
                                        NFSeServicos.SalvaXML(Program.oParam.pastaSaida + "tmp-lote-" + numeroLote + ".xml", gerarNfseEnvio);

                                    // AssinaLote signs tmp-lote-N.xml into tmp-ass-lote-N.xml,
                                    // validates the unsigned file against the XSD, and puts any
                                    // validation text into errosValidacaoXML.
                                    AssinaLote("tmp-lote-" + numeroLote + ".xml", ref CodigoDoResultado, ref errosValidacaoXML);
                                    // The batch result is mapped straight onto the RPS status, so
                                    // a batch-level failure is recorded against the RPS that was
                                    // just added.
                                    codigoSituacaoRPS = (TipoCodigoSituacaoRPS)Enum.ToObject(typeof(TipoCodigoSituacaoRPS), CodigoDoResultado);

                                    // Only the signed temporary copy is needed for the size check
                                    // below, so the unsigned one is removed on every pass.
                                    if (File.Exists(Program.oParam.pastaSaida + "tmp-lote-" + numeroLote + ".xml"))
                                        File.Delete(Program.oParam.pastaSaida + "tmp-lote-" + numeroLote + ".xml");
                                }
                            }

							if (codigoSituacaoRPS == TipoCodigoSituacaoRPS.Validado)
							{
	                            // Set as soon as an RPS passes batch validation, ahead of the size
	                            // check below.
	                            loteEnviado = true;

	                            // The limit in bytes is tamMaximoLoteKB × 1024, e.g. 500 gives
	                            // 512000 bytes. GetFileSize returns -1 for a missing file, so the
	                            // check never trips in that case.
	                            if (GetFileSize(Program.oParam.pastaSaida + loteAssTmp) > Program.oParam.tamMaximoLoteKB * 1024)
								{
									// The RPS that pushed the signed batch over the limit is taken
									// back out: its signed copy is deleted and its slot cleared.
									File.Delete(Program.oParam.pastaEntrada + assRPS);

									if (Modo == TipoModoComunicacao.Assinc)
									{
										enviarLoteEnvio.LoteRps.ListaRps.SetValue(null,indiceRPS);
										enviarLoteEnvio.LoteRps.QuantidadeRps = indiceRPS;
									}
									else
									{
										gerarNfseEnvio.LoteRps.ListaRps.SetValue(null,indiceRPS);
										gerarNfseEnvio.LoteRps.QuantidadeRps =indiceRPS;
									}

									tbRPS = null;

	                                if (File.Exists(Program.oParam.pastaSaida + loteAssTmp))
	                                    File.Delete(Program.oParam.pastaSaida + loteAssTmp);
									// Breaking out skips the Save at the bottom of the loop, so no
									// RPS record is written for this file and its original stays
									// in the input folder.
									break;
								}

								// Within the limit, the signed temporary batch is discarded; the
								// next iteration builds it again.
								if (File.Exists(Program.oParam.pastaSaida + loteAssTmp))
									File.Delete(Program.oParam.pastaSaida + loteAssTmp);

								// Once the signed copy exists, the unsigned original is removed,
								// and ass<name> is the file whose XML goes onto the record.
								if (File.Exists(Program.oParam.pastaEntrada + assRPS))
	                                File.Delete(Program.oParam.pastaEntrada + RPSStr);

								tbRPS.errosValidacaoXML = null;

								//Ler o arquivo XML para poder salvar no RPS
								documentoXML.Load(Program.oParam.pastaEntrada + assRPS);
								tbRPS.xmlRPS = documentoXML.OuterXml;
								tbRPS.numeroLote = numeroLote;
							
								// Only an accepted RPS uses up a slot.
								indiceRPS += 1;
							}
							else
							{
								// A failed load of the signed copy has already renamed the original to
								// its ERRO name, and that file is then the only copy.
								if (File.Exists(Program.oParam.pastaEntrada + RPSStr) && File.Exists(Program.oParam.pastaEntrada + "ERRO" + ((int)codigoSituacaoRPS) + "_" + RPSStr))
									File.Delete(Program.oParam.pastaEntrada + "ERRO" + ((int)codigoSituacaoRPS) + "_" + RPSStr);

								// File.Move throws when the target already exists, hence the
								// delete just above; the original ends up as ERRO<code>_<name>.
								if (File.Exists(Program.oParam.pastaEntrada + RPSStr))
									File.Move(Program.oParam.pastaEntrada + RPSStr, Program.oParam.pastaEntrada + "ERRO" + ((int)codigoSituacaoRPS) + "_" + RPSStr);

								// A schema failure is stored through XmlDocument, i.e.
								// re-serialized as OuterXml; other codes keep the file's raw text.
								if (codigoSituacaoRPS == TipoCodigoSituacaoRPS.XMLForaDaEspecificacao)
								{
									documentoXML.Load(Program.oParam.pastaEntrada + "ERRO8_" + RPSStr);
									tbRPS.xmlRPS = documentoXML.OuterXml;
								}
								else
								{
									StreamReader RPSReader = File.OpenText(Program.oParam.pastaEntrada + "ERRO" + ((int)codigoSituacaoRPS) + "_" + RPSStr);
									tbRPS.xmlRPS = RPSReader.ReadToEnd();
									RPSReader.Close();
								}
	                            
								// The rejected RPS is cleared from its tentative slot and
								// QuantidadeRps falls back to the accepted count, so the next RPS
								// reuses the slot.
								if (Modo == TipoModoComunicacao.Assinc)
								{
									enviarLoteEnvio.LoteRps.ListaRps.SetValue(null,indiceRPS);
									enviarLoteEnvio.LoteRps.QuantidadeRps = indiceRPS;
								}
								else
								{
									gerarNfseEnvio.LoteRps.ListaRps.SetValue(null,indiceRPS);
									gerarNfseEnvio.LoteRps.QuantidadeRps =indiceRPS;
								}
							}
						}
						else
						{
							// Reached when AssinaRPS failed; AssinaRPS has already renamed the
							// original to ERRO<code>_<name>.
							StreamReader RPSReader = File.OpenText(Program.oParam.pastaEntrada + "ERRO" + ((int)codigoSituacaoRPS) + "_" + RPSStr);
							tbRPS.xmlRPS = RPSReader.ReadToEnd();
							RPSReader.Close();
						}
					}
					else
					{
						// Reached when the first load failed; the catch above renamed the file to
						// this name.
						StreamReader RPSReader = File.OpenText(Program.oParam.pastaEntrada + "ERRO" + ((int)codigoSituacaoRPS) + "_" + RPSStr);
						tbRPS.xmlRPS = RPSReader.ReadToEnd();
						RPSReader.Close();
					}
				
					// Each saved record carries the final status and whatever error text signing
					// or validation produced for it.
					tbRPS.errosValidacaoXML = errosValidacaoXML;
					tbRPS.codigoSituacao = codigoSituacaoRPS;
					tbRPS.Save(Program.globalManager);
				}

                // Na saida do ultimo loop deve salvar o XML
                // antes de estourar o numero maximo de RPS permitido
                if (loteEnviado)
				{
					#region Salvar lote em disco
					// The final batch is saved from the object that holds only accepted RPS, then
					// signed as a whole.
					if (Modo == TipoModoComunicacao.Assinc)
					{
						NFSeServicos.SalvaXML(Program.oParam.pastaSaida + "lote-" + numeroLote + ".xml", enviarLoteEnvio);
					}
					else
					{
						NFSeServicos.SalvaXML(Program.oParam.pastaSaida + "lote-" + numeroLote + ".xml", gerarNfseEnvio);
					}

					// Signs the LoteRps element of lote-N.xml into lote-N-ass.xml, the exact name
					// EnviaEnvelope later loads.
					int codigoAssinatura = NFSeUtils.AssinaXML(Program.oParam.certificado, Program.oParam.pastaSaida + lote, "LoteRps", ".xml", "-ass.xml");

					Lote tbLote = new Lote();
					tbLote.numeroLote = numeroLote;
					tbLote.empresa = Program.oParam.empresa;
					tbLote.modoComunicacao = Modo;
					// A batch whose signing failed has no signed file to send.
					tbLote.codigoSituacao = codigoAssinatura == 0 ? TipoCodigoSituacaoLote.NaoEnviado : TipoCodigoSituacaoLote.Invalido;
					// The error text includes the signer's numeric result, e.g. "Erro 3 ao assinar
					// o lote" for result 3.
					tbLote.errosValidacaoXML = codigoAssinatura == 0 ? "" : "Erro " + codigoAssinatura + " ao assinar o lote";
					tbLote.xmlRetorno = "";
					tbLote.protocolo = "";

					// Without a signed file the document is emptied, so xmlLote is saved as an
					// empty string.
					if (File.Exists(Program.oParam.pastaSaida + "lote-" + numeroLote + "-ass.xml"))
					{
						documentoXML.Load(Program.oParam.pastaSaida + "lote-" + numeroLote + "-ass.xml");
					}	
					else
						documentoXML.RemoveAll();

					// Only the unsigned lote-N.xml is deleted; the signed file stays in the output
					// folder for EnviaEnvelope.
					if (File.Exists(Program.oParam.pastaSaida + lote))
						File.Delete(Program.oParam.pastaSaida + lote);

					tbLote.xmlLote = documentoXML.OuterXml;
					tbLote.Save(Program.globalManager);
					#endregion
				}
				else
				{
					// With no accepted RPS, an Invalido Lote with empty XML is still saved, so the
					// batch number is recorded alongside the RPS records that reference it.
					Lote tbLote = new Lote();
					tbLote.numeroLote = numeroLote;
					tbLote.empresa = Program.oParam.empresa;
					tbLote.modoComunicacao = Modo;
					tbLote.errosValidacaoXML = "";
					tbLote.codigoSituacao = TipoCodigoSituacaoLote.Invalido;
					tbLote.xmlRetorno = "";
					tbLote.protocolo = "";
					tbLote.xmlLote = "";
					tbLote.Save(Program.globalManager);
				}
			}
			catch (Exception e)
			{
                // Only the message is logged; RPS records saved before the failure stay in the
                // database.
                GravaLog(e.Message);
			}
		}

		/// <summary>
		/// Processa a assinatura do RPS.
		/// </summary>
		/// <param name="RPSStr">Nome do arquivo do RPS.</param>
		/// <param name="codigoSituacao">Código de situação do RPS resultante da assinatura.</param>
		/// <param name="DescricaoErro">Descrição do erro gerado na assinatura, quando houver.</param>
		private void AssinaRPS(string RPSStr, ref TipoCodigoSituacaoRPS codigoSituacao, ref string DescricaoErro)
		{
			try
			{
				// The \RPS → \assRPS replacement pair matches the ass<name> file that CriaEnvelope
				// loads afterwards.
				int ResultadoCod = NFSeUtils.AssinaXML(Program.oParam.certificado, Program.oParam.pastaEntrada + RPSStr, "InfRps", "\\RPS", "\\assRPS");
				// The signer's integer result is taken directly as the RPS status.
				codigoSituacao = (TipoCodigoSituacaoRPS)Enum.ToObject(typeof(TipoCodigoSituacaoRPS), ResultadoCod);

				// Any non-zero result except ArquivoRPSNaoEncontrado renames the original; that
				// status means there is no file to move.
				if ((int)codigoSituacao != 0 && codigoSituacao != TipoCodigoSituacaoRPS.ArquivoRPSNaoEncontrado)
				{
					// File.Move fails when the target exists, so an ERRO file left from an earlier
					// run is deleted first.
					if (File.Exists(Program.oParam.pastaEntrada + "ERRO" + ((int)codigoSituacao) + "_" + RPSStr))
						File.Delete(Program.oParam.pastaEntrada + "ERRO" + ((int)codigoSituacao) + "_" + RPSStr);

					File.Move(Program.oParam.pastaEntrada + RPSStr, Program.oParam.pastaEntrada + "ERRO" + ((int)codigoSituacao) + "_" + RPSStr);
				}
			}
			catch (Exception e)
			{
				// An exception sets the status to ExcecaoAssinatura and prefixes the message with
				// "Exceção - ". Any partial signed copy is deleted, and the original is parked
				// under the literal ERRO9_ prefix.
				codigoSituacao = TipoCodigoSituacaoRPS.ExcecaoAssinatura;
				DescricaoErro = "Exceção - " + e.Message;

				if (File.Exists(Program.oParam.pastaEntrada + "ERRO9_" + RPSStr))
					File.Delete(Program.oParam.pastaEntrada + "ERRO9_" + RPSStr);

				if (File.Exists(Program.oParam.pastaEntrada + "ass" + RPSStr))
					File.Delete(Program.oParam.pastaEntrada + "ass" + RPSStr);

				if (File.Exists(Program.oParam.pastaEntrada + RPSStr))
					File.Move(Program.oParam.pastaEntrada + RPSStr, Program.oParam.pastaEntrada + "ERRO9_" + RPSStr);
			}
		}

		/// <summary>
		/// Processa a assinatura do Lote.
		/// </summary>
		/// <param name="LoteStr">Nome do arquivo.</param>
		/// <param name="CodigoDoResultado">Código de resultado da assinatura.</param>
		/// <param name="DescricaoErros">Descrição dos erros gerados na assinatura, quando houver.</param>
		private void AssinaLote(string LoteStr, ref int CodigoDoResultado, ref string DescricaoErros)
		{
			try
			{
				// Signs tmp-lote-N.xml into tmp-ass-lote-N.xml through the "lote-" → "ass-lote-"
				// pair.
				CodigoDoResultado = NFSeUtils.AssinaXML(Program.oParam.certificado, Program.oParam.pastaSaida + LoteStr, "LoteRps", "lote-", "ass-lote-");
				if (CodigoDoResultado == 0)
				{
                    // XSD validation runs on the unsigned temporary file. A non-empty message
                    // turns a successful signing into XMLForaDaEspecificacao and is returned in
                    // DescricaoErros.
                    string erro = NFSeUtils.ValidacaoXML(Program.oParam.pastaSaida + LoteStr, Program.oParam.pastaXSD + Program.NomeArquivoXSD);
                    if (erro != string.Empty)
					{
						CodigoDoResultado = (int)TipoCodigoSituacaoRPS.XMLForaDaEspecificacao;
						DescricaoErros = erro;
					}
				}
			}
			catch(Exception e)
			{
				// Exceptions come back as the ExcecaoAssinatura code instead of propagating, so
				// CriaEnvelope's loop goes on with the next RPS.
				CodigoDoResultado = (int)TipoCodigoSituacaoRPS.ExcecaoAssinatura;
				DescricaoErros = "Exceção - " + e.Message;
			}
		}
		
		
		
		/// <summary>
		/// Processa a assinatura do arquivo de cancelamento.
		/// </summary>
		/// <param name="arquivoXML">Nome do arquivo.</param>
		/// <returns>Parâmetro de saída com o código de resultado da assinatura.</returns>
		private int AssinaCancelamentoNFSe(string arquivoXML)
		{
			// Signs the InfPedidoCancelamento element; the \Cancela → \assCancela pair matches the
			// ass<name> file that CancelaNFSe loads after a zero result.
			int ResultadoCod = NFSeUtils.AssinaXML(Program.oParam.certificado, Program.oParam.pastaEntrada + arquivoXML, "InfPedidoCancelamento","\\Cancela", "\\assCancela");
			// On failure the request is renamed to ERRO<code>_<name>, which takes it out of the
			// CancelaNFSe*.xml scan.
			if (ResultadoCod!=0)
			{
                if (File.Exists(Program.oParam.pastaEntrada + "ERRO" + ResultadoCod + "_" + arquivoXML))
                {
                    File.Delete(Program.oParam.pastaEntrada + "ERRO" + ResultadoCod + "_" + arquivoXML);
                }

                File.Move(Program.oParam.pastaEntrada + arquivoXML, Program.oParam.pastaEntrada + "ERRO" + ResultadoCod + "_" + arquivoXML);
            }
			return ResultadoCod;
		}

		
		
		//------------------------------------------------------------------------------
		// PROCEDURES FOR MESSAGE HANDLING
		//------------------------------------------------------------------------------
		public void EnviaEnvelope(Lote tbLote)
		{
			try
			{
				// Sends the signed batch that CriaEnvelope left as lote-N-ass.xml, choosing the
				// web service by the mode stored on the Lote.
				TipoModoComunicacao modo = tbLote.modoComunicacao;
				int numeroLote = tbLote.numeroLote;

				if (modo == TipoModoComunicacao.Assinc)
				{
					#region Assincrono

					// Processa Lote
					EnviarLoteRpsEnvio enviarLote = (EnviarLoteRpsEnvio)NFSeServicos.CarregaXML_HD(Program.oParam.pastaSaida + "lote-" + numeroLote + "-ass.xml", typeof(EnviarLoteRpsEnvio));
					// RecepcionarLoteRps only receives the batch; the NFSe results arrive later
					// through ConsultaSituacaoLote.
					EnviarLoteRpsResposta respostaLote = NFSeServicos.RecepcionarLoteRps(enviarLote, Program.oParam.modoOperacao);

					// The raw response is kept both as RespLote<N>.xml in the receipt folder and
					// in xmlRetorno.
					NFSeServicos.SalvaXML(Program.oParam.pastaRecibo + "RespLote" + numeroLote + ".xml", respostaLote);
					tbLote.xmlRetorno = NFSeServicos.GetXML(respostaLote);

					// Se o retorno tiver erro
					if (respostaLote.Items[0].GetType() == typeof(ListaMensagemRetorno))
					{
						// A ListaMensagemRetorno as the first item means the whole batch was
						// refused.
						tbLote.codigoSituacao = TipoCodigoSituacaoLote.Rejeitado;
						tbLote.errosValidacaoXML = "";
						foreach (tcMensagemRetorno erro in ((ListaMensagemRetorno)respostaLote.Items[0]).MensagemRetorno)
						{
							// Messages are joined as "code - message (correcao: fix) | ", e.g. two
							// messages give "E1 - A | E2 - B (correcao: C) | ".
							tbLote.errosValidacaoXML += erro.Codigo + " - " + erro.Mensagem;

							if (!String.IsNullOrEmpty(erro.Correcao))
							{
								tbLote.errosValidacaoXML += " (correcao: " + erro.Correcao + ")";
							}

							tbLote.errosValidacaoXML += " | ";
						}


						// Atualiza RPS
						foreach (tcRps rps in enviarLote.LoteRps.ListaRps)
						{
							// RPS records are found by the key numero|serie|empresa|lote, the
							// fields CriaEnvelope saved them with; every RPS of a refused batch is
							// marked Rejeitado.
							var tbRPS = (RPS)RPSDAL.Instance.Find(rps.InfRps.IdentificacaoRps.Numero + "|" + 
								rps.InfRps.IdentificacaoRps.Serie + "|" + 
								Program.oParam.empresa + "|" +
                                enviarLote.LoteRps.NumeroLote, Program.globalManager);

                            tbRPS.codigoSituacao = TipoCodigoSituacaoRPS.Rejeitado;
                            tbRPS.errosValidacaoXML = "Erro de processamento do lote";
                            tbRPS.Save(Program.globalManager);
                        }
					}
					else
					{
						// Accepted batches become Pendente, the status that ProcessaLotesPendentes
						// polls.
						tbLote.codigoSituacao = TipoCodigoSituacaoLote.Pendente;

						for(int i = 0; i < respostaLote.Items.Length; i++)
						{
							// Items and ItemsElementName are parallel arrays, so the element name
							// at i tells which item is the protocol; the first match is kept.
							if (respostaLote.ItemsElementName[i] == ItemsChoiceType3.Protocolo)
							{
								tbLote.protocolo = (string)respostaLote.Items[i];
								break;
							}
						}

						foreach (tcRps rps in enviarLote.LoteRps.ListaRps)
						{
							var tbRPS = (RPS)RPSDAL.Instance.Find(rps.InfRps.IdentificacaoRps.Numero + "|" + 
								rps.InfRps.IdentificacaoRps.Serie + "|" + 
								Program.oParam.empresa + "|" +
								numeroLote, Program.globalManager);

							// Each RPS moves to Enviado while the batch waits to be processed.
							tbRPS.codigoSituacao = TipoCodigoSituacaoRPS.Enviado;
							tbRPS.Save(Program.globalManager);
						}
					}
					#endregion
				}
				else
				{
					#region Sincrono
					// Processa Lote
					GerarNfseEnvio gerarNfseEnvio = (GerarNfseEnvio)NFSeServicos.CarregaXML_HD(Program.oParam.pastaSaida + "lote-" + numeroLote + "-ass.xml", typeof(GerarNfseEnvio));
					// GerarNfse answers in a single call with lot-level errors, per-RPS errors or
					// the list of generated NFSe.
					GerarNfseResposta gerarNfseResposta = NFSeServicos.GerarNfse(gerarNfseEnvio, Program.oParam.modoOperacao);

					NFSeServicos.SalvaXML(Program.oParam.pastaRecibo + "RespLote" + numeroLote + ".xml", gerarNfseResposta);
					tbLote.xmlRetorno = NFSeServicos.GetXML(gerarNfseResposta);

					// Se o retorno tiver erro
					if (gerarNfseResposta.Item.GetType() == typeof(ListaMensagemRetorno))
					{
						// Lot-level error list, handled the same way as the asynchronous refusal.
						tbLote.codigoSituacao = TipoCodigoSituacaoLote.Rejeitado;
						tbLote.errosValidacaoXML = "";
						foreach (tcMensagemRetorno erro in ((ListaMensagemRetorno)gerarNfseResposta.Item).MensagemRetorno)
						{
							tbLote.errosValidacaoXML += erro.Codigo + " - " + erro.Mensagem;

							if (!String.IsNullOrEmpty(erro.Correcao))
							{
								tbLote.errosValidacaoXML += " (correcao: " + erro.Correcao + ")";
							}

							tbLote.errosValidacaoXML += " | ";
						}


						// Atualiza RPS
						foreach (tcRps rps in gerarNfseEnvio.LoteRps.ListaRps)
						{
							var tbRPS = (RPS)RPSDAL.Instance.Find(rps.InfRps.IdentificacaoRps.Numero + "|" +
								rps.InfRps.IdentificacaoRps.Serie + "|" + 
								Program.oParam.empresa + "|" +
								gerarNfseEnvio.LoteRps.NumeroLote, Program.globalManager);

							tbRPS.codigoSituacao = TipoCodigoSituacaoRPS.Rejeitado;
							tbRPS.errosValidacaoXML = "Erro de processamento do lote";
							tbRPS.Save(Program.globalManager);
						}
					}
					// Se o retorno tiver erro
					else if (gerarNfseResposta.Item.GetType() == typeof(ListaMensagemRetornoLote))
					{
						// Per-RPS error list: every RPS is first rejected with a generic message,
						// then each RPS named in the response gets its own code and message.
						tbLote.codigoSituacao = TipoCodigoSituacaoLote.Rejeitado;
						tbLote.errosValidacaoXML = "";

						foreach (tcRps respostaRPS in gerarNfseEnvio.LoteRps.ListaRps)
						{
							var tbRPS = (RPS)RPSDAL.Instance.Find(respostaRPS.InfRps.IdentificacaoRps.Numero + "|" + 
								respostaRPS.InfRps.IdentificacaoRps.Serie + "|" + 
								Program.oParam.empresa + "|" +
								gerarNfseEnvio.LoteRps.NumeroLote, Program.globalManager);
								
							tbRPS.codigoSituacao = TipoCodigoSituacaoRPS.Rejeitado;
							tbRPS.errosValidacaoXML = "Erro de processamento do lote";
							tbRPS.Save(Program.globalManager);
						}

						foreach (tcMensagemRetornoLote erro in ((ListaMensagemRetornoLote)gerarNfseResposta.Item).MensagemRetorno)
						{
							// Each entry is prefixed with the padded RPS id, in the same 15+5
							// layout as the input file names; e.g. number "1234" and series "1"
							// give "(RPS00000000000123400001): ".
							tbLote.errosValidacaoXML += "(RPS" + erro.IdentificacaoRps.Numero.PadLeft(15,'0') + erro.IdentificacaoRps.Serie.PadLeft(5,'0') + "): " + erro.Codigo + " - " + erro.Mensagem + " | ";

							var tbRPS = (RPS)RPSDAL.Instance.Find(erro.IdentificacaoRps.Numero + "|" +
								erro.IdentificacaoRps.Serie + "|" + 
								Program.oParam.empresa + "|" +
								gerarNfseEnvio.LoteRps.NumeroLote, Program.globalManager);
							
							tbRPS.errosValidacaoXML = erro.Codigo + " - " + erro.Mensagem;
							tbRPS.Save(Program.globalManager);
						}
					}
					else
					{
						// Success: each returned NFSe is stored, written to disk and linked to its
						// RPS, and the batch becomes Finalizado.
						GerarNfseRespostaListaNfse respostaLote = (GerarNfseRespostaListaNfse)gerarNfseResposta.Item;

						foreach (tcCompNfse respostaRPS in respostaLote.CompNfse)
						{
							var tbRPS = (RPS)RPSDAL.Instance.Find(respostaRPS.Nfse.InfNfse.IdentificacaoRps.Numero + "|" +
								respostaRPS.Nfse.InfNfse.IdentificacaoRps.Serie + "|" + 
								Program.oParam.empresa + "|" +
								numeroLote, Program.globalManager);

							//Cria a NFSe
							var tbNFSe = new NFSe();
							tbNFSe.empresa = Program.oParam.empresa;
							tbNFSe.numeroNFSe = respostaRPS.Nfse.InfNfse.Numero;
							// idRPS links the NFSe to the RPS record found by number, series,
							// company and batch.
							tbNFSe.idRPS = tbRPS.id;
							tbNFSe.xmlNFSe = NFSeServicos.GetXML(respostaRPS);
							tbNFSe.codigoSituacao = TipoCodigoSituacaoNFSe.Recebida;
							tbNFSe.substituidaPor = "";
							tbNFSe.xmlCancelamento = "";
							tbNFSe.xmlCancelamentoRetorno = "";
							tbNFSe.erroCancelamento = "";
							tbNFSe.Save(Program.globalManager);

							//Salva a NFSe
							NFSeServicos.SalvaXML(Program.oParam.pastaNFSe + "NFSe" + tbNFSe.numeroNFSe + ".xml", respostaRPS);

							tbRPS.codigoSituacao = TipoCodigoSituacaoRPS.Finalizado;
							tbRPS.Save(Program.globalManager);

							//Caso tenha uma nota nota substituida, atualiza a mesma
							if (!String.IsNullOrEmpty(respostaRPS.Nfse.InfNfse.NfseSubstituida))
							{
								// A substituting NFSe marks the note it replaces, found by
								// number|empresa, as Substituida.
								tbNFSe = (NFSe)NFSeDAL.Instance.Find(respostaRPS.Nfse.InfNfse.NfseSubstituida + "|" + Program.oParam.empresa, Program.globalManager);
								tbNFSe.codigoSituacao = TipoCodigoSituacaoNFSe.Substituida;
								tbNFSe.Save(Program.globalManager);
							}

							StreamWriter arquivoRetorno = null;
							try
							{
								// Writes rRPS<15-digit number><5-digit series>.txt into the input
								// folder, holding only the new NFSe number; its rRPS prefix and
								// .txt extension keep it out of the RPS*.xml scan.
								arquivoRetorno = File.CreateText(Program.oParam.pastaEntrada + "rRPS" + tbRPS.numeroRPS.PadLeft(15, '0')+tbRPS.serieRPS.PadLeft(5,'0') + ".txt");
								arquivoRetorno.Write(tbNFSe.numeroNFSe);
							}
							catch (Exception ex)
							{
								// Rethrowing ends the loop; the outer catch logs the error and the
								// batch Save below is not reached, while records saved in earlier
								// iterations stay.
								throw new Exception("Não foi possível criar arquivo de retorno da NFSe gerada : " + ex.Message);
							}
							finally
							{
								if (arquivoRetorno != null)
									arquivoRetorno.Close();
							}
						}

						tbLote.codigoSituacao = TipoCodigoSituacaoLote.Finalizado;

					}
					#endregion
				}
				// The batch record is saved once, after its RPS records have been updated.
				tbLote.Save(Program.globalManager);
			}
			catch (Exception e)
			{
				GravaLog(e.Message);
			}
		}



		/// <summary>
		/// Processa a consulta de situação do lote, gerando object do tipo ConsultarSituacaoLoteRpsResposta.
		/// </summary>
		/// <param name="tbLote">Lote a ser consultado.</param>
		public void ConsultaSituacaoLote(Lote tbLote)
		{
			try
			{
				// Carregar o XML para poder contar a quantidade de RPSs
				var enviarLote = (EnviarLoteRpsEnvio)NFSeServicos.CarregaXML_STR(tbLote.xmlLote, typeof(EnviarLoteRpsEnvio));

				// The stored batch XML is read as the asynchronous envelope type; in this class a
				// batch becomes Pendente only in EnviaEnvelope's asynchronous branch. Its Cnpj and
				// InscricaoMunicipal identify the provider.
				var consultarSituacao = new ConsultarSituacaoLoteRpsEnvio();
				consultarSituacao.Prestador = new tcIdentificacaoPrestador();
				consultarSituacao.Prestador.Cnpj = enviarLote.LoteRps.Cnpj;
				consultarSituacao.Prestador.InscricaoMunicipal = enviarLote.LoteRps.InscricaoMunicipal;
				consultarSituacao.Protocolo = tbLote.protocolo;

				ConsultarSituacaoLoteRpsResposta retorno = NFSeServicos.ConsultarSituacaoLoteRps(consultarSituacao, Program.oParam.modoOperacao);

				// An error list in the first item means the query itself failed; that case is only
				// logged, and the batch keeps its status.
				if (retorno.Items[0].GetType() != typeof(ListaMensagemRetorno)) //se nao retornar erro
				{
					for (int conta = 0; conta < retorno.Items.Length; conta++)
					{
						// The situation code comes back as an sbyte among the response items, and
						// only those items are examined.
						if (retorno.Items[conta].GetType() == typeof(sbyte))
						{
							switch (Convert.ToInt32(retorno.Items[conta]))
							{
								case (int)TipoConsultaSituacaoLote.NaoRecebido: //Não Recebido
									// Not received: a Pendente batch drops back to NaoEnviado.
									if (tbLote.codigoSituacao == TipoCodigoSituacaoLote.Pendente)
									{
										tbLote.codigoSituacao = TipoCodigoSituacaoLote.NaoEnviado;
										tbLote.Save(Program.globalManager);
									}	
									break;
								// Not processed yet: nothing changes, so the batch stays Pendente
								// and is checked again on the next ProcessaLotesPendentes run.
								case (int)TipoConsultaSituacaoLote.NaoProcessado: //Não Processado
									break;
								case (int)TipoConsultaSituacaoLote.ProcessadoErro: //Processado com Erro
									// Processed with errors: each RPS is looked up on the server
									// one by one to learn whether it produced an NFSe.
									var loteRejeitado = false;

									foreach (tcRps rps in enviarLote.LoteRps.ListaRps)
									{
										//Verificar se a NFSe do RPS existe ou não.
										var consultarNFse = NFSeServicos.ConsultarNfsePorRps(
											new ConsultarNfseRpsEnvio
											{
												Prestador = rps.InfRps.Prestador,
												IdentificacaoRps = rps.InfRps.IdentificacaoRps
											}
											, Program.oParam.modoOperacao);

										// The server returned an NFSe for this RPS.
										if (consultarNFse.Item.GetType() == typeof(tcCompNfse))
										{
											var tbNFSeQry = new NFSeQry();
											tbNFSeQry.empresa = Program.oParam.empresa;
											tbNFSeQry.numeroNFSe = ((tcCompNfse)consultarNFse.Item).Nfse.InfNfse.Numero;
											// Looks for a local NFSe with that number for this
											// company.
											ArrayList retornos = NFSeDAL.Instance.GetInstances(tbNFSeQry, Program.globalManager);

											//Verificar se realmente foi gerada alguma vez para marcar como rejeitado
											if (retornos.Count > 0)
											{
												// A number already stored locally marks the batch
												// for rejection; the RPS that owns the stored NFSe,
												// found through its idRPS, is marked Rejeitado.
												loteRejeitado = true;

												var tbRPSQry = new RPSQry();
												tbRPSQry.empresa = Program.oParam.empresa;
												tbRPSQry.id = ((NFSe)(retornos[0])).idRPS.ToString();
												ArrayList retornos2 = RPSDAL.Instance.GetInstances(tbRPSQry, Program.globalManager);

												// Marcar o RPS como inválido
												if (retornos2.Count > 0)
												{
													var tbRPS = (RPS)retornos2[0];
													tbRPS.codigoSituacao = TipoCodigoSituacaoRPS.Rejeitado;
													tbRPS.errosValidacaoXML = "Erro de processamento do lote";
													tbRPS.Save(Program.globalManager);
												}
											}
											else
											{
												// A new NFSe finalizes its RPS and creates an NFSe
												// record. The record's status is Cancelada,
												// Substituida or Recebida, depending on which block
												// the server returned.
												var nfseRetornada = (tcCompNfse)consultarNFse.Item;

												var tbRPS = (RPS)RPSDAL.Instance.Find(rps.InfRps.IdentificacaoRps.Numero + "|" +
													rps.InfRps.IdentificacaoRps.Serie + "|" +
													Program.oParam.empresa + "|" +
													tbLote.numeroLote, Program.globalManager);

												tbRPS.codigoSituacao = TipoCodigoSituacaoRPS.Finalizado;
												tbRPS.Save(Program.globalManager);

												// Salva o XML da NFSe na base de dados
												var tbNFSe = new NFSe();
												tbNFSe.idRPS = tbRPS.id;
												// Cnpj of the stored batch, which CriaEnvelope set
												// from the configured company.
												tbNFSe.empresa = enviarLote.LoteRps.Cnpj;
												tbNFSe.numeroNFSe = nfseRetornada.Nfse.InfNfse.Numero;
												tbNFSe.xmlNFSe = NFSeServicos.GetXML(nfseRetornada);
												if(nfseRetornada.NfseCancelamento != null)
												{
													tbNFSe.codigoSituacao = TipoCodigoSituacaoNFSe.Cancelada;
													tbNFSe.substituidaPor = "";
												}
												else if(nfseRetornada.NfseSubstituicao != null)
												{
													tbNFSe.codigoSituacao = TipoCodigoSituacaoNFSe.Substituida;
													tbNFSe.substituidaPor = nfseRetornada.NfseSubstituicao.SubstituicaoNfse.NfseSubstituidora;
												}
												else 
												{
													tbNFSe.codigoSituacao = TipoCodigoSituacaoNFSe.Recebida;
													tbNFSe.substituidaPor = "";
													// Only a plain Recebida note is also written to disk
													// as NFSe<number>.xml.
													NFSeServicos.SalvaXML(Program.oParam.pastaNFSe + "NFSe" + tbNFSe.numeroNFSe + ".xml", nfseRetornada);
												}
												tbNFSe.xmlCancelamento = "";
												tbNFSe.xmlCancelamentoRetorno = "";
												tbNFSe.erroCancelamento = "";
												tbNFSe.Save(Program.globalManager);
											}
										}
										else
										{
											// No NFSe for this RPS: the batch is marked for
											// rejection, and the RPS, looked up by number, series,
											// company and batch, is marked Rejeitado.
											loteRejeitado = true;
											RPSQry tbRPSQry = new RPSQry();
											tbRPSQry.empresa = Program.oParam.empresa;
											tbRPSQry.numeroRPS = rps.InfRps.IdentificacaoRps.Numero;
											tbRPSQry.serieRPS = rps.InfRps.IdentificacaoRps.Serie;
											tbRPSQry.numeroLote = enviarLote.LoteRps.NumeroLote;
											ArrayList retornos = RPSDAL.Instance.GetInstances(tbRPSQry, Program.globalManager);


											// Marcar o RPS como inválido
											if (retornos.Count > 0) {var tbRPS = (RPS)retornos[0];
                                                    tbRPS.codigoSituacao = TipoCodigoSituacaoRPS.Rejeitado;
												tbRPS.errosValidacaoXML = "Erro de processamento do lote";
												tbRPS.Save(Program.globalManager);
											}
										}
									}

									// One rejected RPS is enough to make the whole batch
									// Rejeitado; otherwise it is Finalizado.
									if (loteRejeitado)
                                    {
                                        tbLote.codigoSituacao = TipoCodigoSituacaoLote.Rejeitado;
									}
									else
									{
										tbLote.codigoSituacao = TipoCodigoSituacaoLote.Finalizado;
									}
									tbLote.Save(Program.globalManager);
									break;
								case (int)TipoConsultaSituacaoLote.ProcessadoSucesso: //Processado com Sucesso
									// The batch is saved as Finalizado before the NFSe list is
									// fetched, so a failure in the fetch below still leaves it
									// Finalizado.
									tbLote.codigoSituacao = TipoCodigoSituacaoLote.Finalizado;
									tbLote.Save(Program.globalManager);

									// ConsultarLoteRps reuses the provider and protocol of the
									// situation query.
									ConsultarLoteRpsResposta retornoNFSe = NFSeServicos.ConsultarLoteRps(
										new ConsultarLoteRpsEnvio
										{
											Prestador = consultarSituacao.Prestador,
											Protocolo = consultarSituacao.Protocolo
										}
									, Program.oParam.modoOperacao);

									// Any other response type is passed over without being logged.
									if (retornoNFSe.Item.GetType() == typeof(ConsultarLoteRpsRespostaListaNfse))
									{
										foreach (tcCompNfse respostaRPS in ((ConsultarLoteRpsRespostaListaNfse)retornoNFSe.Item).CompNfse)
										{
											// Each NFSe is stored the same way as in the
											// processed-with-errors case.
											var tbRPS = (RPS)RPSDAL.Instance.Find(respostaRPS.Nfse.InfNfse.IdentificacaoRps.Numero + "|" +
												respostaRPS.Nfse.InfNfse.IdentificacaoRps.Serie + "|" + 
												Program.oParam.empresa + "|" +
												tbLote.numeroLote, Program.globalManager);
							
											// Grava no RPS o número da NFSe gerada e o XML da resposta do WebService de RPS
											tbRPS.codigoSituacao = TipoCodigoSituacaoRPS.Finalizado;
											tbRPS.Save(Program.globalManager);
							
											// Salva o XML da NFSe na base de dados
											var tbNFSe = new NFSe();
											tbNFSe.idRPS = tbRPS.id;
											tbNFSe.empresa = enviarLote.LoteRps.Cnpj;
											tbNFSe.numeroNFSe = respostaRPS.Nfse.InfNfse.Numero;
											tbNFSe.xmlNFSe = NFSeServicos.GetXML(respostaRPS);
											if(respostaRPS.NfseCancelamento != null)
											{
												tbNFSe.codigoSituacao = TipoCodigoSituacaoNFSe.Cancelada;
												tbNFSe.substituidaPor = "";
											}
											else if(respostaRPS.NfseSubstituicao != null)
											{
												tbNFSe.codigoSituacao = TipoCodigoSituacaoNFSe.Substituida;
												tbNFSe.substituidaPor = respostaRPS.NfseSubstituicao.SubstituicaoNfse.NfseSubstituidora;
											}
											else 
											{
												tbNFSe.codigoSituacao = TipoCodigoSituacaoNFSe.Recebida;
												tbNFSe.substituidaPor = "";
												NFSeServicos.SalvaXML(Program.oParam.pastaNFSe + "NFSe" + tbNFSe.numeroNFSe + ".xml", respostaRPS);
                                            }
											tbNFSe.xmlCancelamento = "";
											tbNFSe.xmlCancelamentoRetorno = "";
											tbNFSe.erroCancelamento = "";
											tbNFSe.Save(Program.globalManager);
										}
									}
                                    break;
							}
						}
					}
				}
				else
				{
					GravaLog("Erro ao consultar situação de lote");
				}
			}
			catch(Exception e)
			{
				GravaLog(e.Message);
			}
		}


		/// <summary>
		/// Polls every batch stored with status Pendente. Each ConsultaSituacaoLote call catches
		/// and logs its own errors, so one failing batch does not stop the rest.
		/// </summary>
		public void ProcessaLotesPendentes()
		{

			var tbLote = new LoteQry();
			// The status filter is the enum's integer value written as text.
			tbLote.codigoSituacao = ((int)TipoCodigoSituacaoLote.Pendente).ToString();
			ArrayList lotesPendentes = LoteDAL.Instance.GetInstances(tbLote, Program.globalManager);

			foreach (Lote l in lotesPendentes)
			{
				ConsultaSituacaoLote(l);
			}
		}


		//------------------------------------------------------------------------------
		// GENERAL PROCEDURES
		//------------------------------------------------------------------------------

		/// <summary>
		/// Obtenção do tamanho do arquivo.
		/// </summary>
		/// <param name="FileName">String com o nome do arquivo.</param>
		/// <returns>long contendo o tamanho do arquivo.</returns>
		private long GetFileSize(string FileName)
		{
			FileInfo Fs = new FileInfo(FileName);
			// -1 marks a missing file and compares below any positive size limit.
			if (!Fs.Exists) return -1;
			return Fs.Length;
		}

		//------------------------------------------------------------------------------
		// GENERAL DATABASE PROCEDURES
		//------------------------------------------------------------------------------

		/// <summary>
		/// Gravar o texto passado no log na base de dados
		/// </summary>
		/// <param name="mensagem">Mensagem que deseja gravar</param>
		public void GravaLog(string mensagem)
		{
			// Error messages from the catch blocks end up as Log rows tagged with the configured
			// company.
			var log = new Log();
			log.empresa = Program.oParam.empresa;
			log.mensagem = mensagem;
			log.Save(Program.globalManager);
		}
		
		/// <summary>
		/// Prints each Recebida NFSe of the company and marks it Impressa. An exception stops the
		/// loop and is logged, leaving the rest Recebida for the next call.
		/// </summary>
		public void ImprimirNFSeRecebidas()
		{
			try
			{
				NFSeQry tbNFSeQry = new NFSeQry();
				tbNFSeQry.codigoSituacao = ((int)TipoCodigoSituacaoNFSe.Recebida).ToString();
				tbNFSeQry.empresa = Program.oParam.empresa;
				ArrayList tbNFSes = NFSeDAL.Instance.GetInstances(tbNFSeQry, Program.globalManager);

				foreach (NFSe tbNFSe in tbNFSes)
				{
					var relatorio = new RelatorioNFSe();
					relatorio.Imprimir(relatorio.CriaRelatorioNFSe(tbNFSe.numeroNFSe));

					tbNFSe.codigoSituacao = TipoCodigoSituacaoNFSe.Impressa;
					tbNFSe.Save(Program.globalManager);
				}
			}
			catch (Exception e)
			{
				GravaLog(e.Message);
			}
		}
		
		//------------------------------------------------------------------------------
		// GENERAL PROCEDURES for Printing
		//------------------------------------------------------------------------------
		public void ReimprimirNFSe()
		{
			try
			{
				NFSeQry tbNFSeQry = new NFSeQry();
                // Same flow as ImprimirNFSeRecebidas, but for notes set to Reimpressao; after
                // printing they go back to Impressa.
                tbNFSeQry.codigoSituacao = ((int)TipoCodigoSituacaoNFSe.Reimpressao).ToString();
				tbNFSeQry.empresa = Program.oParam.empresa;
				ArrayList tbNFSes = NFSeDAL.Instance.GetInstances(tbNFSeQry, Program.globalManager);

				foreach (NFSe tbNFSe in tbNFSes)
				{
                    //Cria o objeto de relatorio NFSe
					var relatorio = new RelatorioNFSe();
					//Cria o relatório e imprime
					relatorio.Imprimir(relatorio.CriaRelatorioNFSe(tbNFSe.numeroNFSe));

                    tbNFSe.codigoSituacao = TipoCodigoSituacaoNFSe.Impressa;
					tbNFSe.Save(Program.globalManager);
				}
			}
			catch (Exception e)
			{
				GravaLog(e.Message);
			}
		}
        

		//------------------------------------------------------------------------------
		// GENERAL PROCEDURES
		//------------------------------------------------------------------------------

		
		/// <summary>
		/// Cria um envelope de cancelamento a ser enviado futuramente
		/// </summary>
		/// <param name="numeroNFSe">Numero de uma NFSe</param>
		public void CriaEnvelopeCancelamentoNFSePeloNumero(string numeroNFSe)
		{
			try
			{
				// The key is number|empresa; the stored NFSe XML supplies the provider's municipal
				// registration and the service's municipality.
				var tbNFSe = (NFSe)NFSeDAL.Instance.Find(numeroNFSe + "|" + Program.oParam.empresa, Program.globalManager);
					

				tcPedidoCancelamento pedidoCancelamento = new tcPedidoCancelamento();
				pedidoCancelamento.InfPedidoCancelamento = new tcInfPedidoCancelamento();
				pedidoCancelamento.InfPedidoCancelamento.IdentificacaoNfse = new tcIdentificacaoNfse();
				
				// Every request built here gets the fixed Id "1" and the cancellation reason
				// ServicoNaoConcluido.
				pedidoCancelamento.InfPedidoCancelamento.Id = "1";
				pedidoCancelamento.InfPedidoCancelamento.CodigoCancelamento = ((int)TipoCodigoCancelamentoNFSe.ServicoNaoConcluido).ToString();
				pedidoCancelamento.InfPedidoCancelamento.IdentificacaoNfse.Numero = numeroNFSe;
				pedidoCancelamento.InfPedidoCancelamento.IdentificacaoNfse.Cnpj = Program.oParam.empresa;
				pedidoCancelamento.InfPedidoCancelamento.IdentificacaoNfse.InscricaoMunicipal = ((tcCompNfse)NFSeServicos.CarregaXML_STR(tbNFSe.xmlNFSe, typeof(tcCompNfse))).Nfse.InfNfse.PrestadorServico.IdentificacaoPrestador.InscricaoMunicipal;
				pedidoCancelamento.InfPedidoCancelamento.IdentificacaoNfse.CodigoMunicipio = ((tcCompNfse)NFSeServicos.CarregaXML_STR(tbNFSe.xmlNFSe, typeof(tcCompNfse))).Nfse.InfNfse.Servico.CodigoMunicipio;

                // Saved into the input folder as CancelaNFSe<number>.xml, the pattern
                // BuscaArquivosCancelamentoNFSe scans for.
                NFSeServicos.SalvaXML(Program.oParam.pastaEntrada + "CancelaNFSe" + numeroNFSe + ".xml", pedidoCancelamento);
            }
			catch (Exception e)
			{
				GravaLog(e.Message);
			}	
		}
		
		
		/// <summary>
		/// Processa o XML para cancelamento de NFSe
		/// </summary>
		/// <param name="arquivoXML">Nome do arquivo XML contendo o pedido de cancelamento</param>
		public void CancelaNFSe(string arquivoXML)
		{
			tcPedidoCancelamento pedidoCancelamento = new tcPedidoCancelamento();
			
			// Used only to choose the message box shown at the end.
			bool cancelada = false;
			
			try
			{
				// Processa XML
				pedidoCancelamento = (tcPedidoCancelamento) NFSeServicos.CarregaXML_HD(Program.oParam.pastaEntrada + arquivoXML, typeof(tcPedidoCancelamento));
				var tbNFSe = (NFSe)NFSeDAL.Instance.Find(pedidoCancelamento.InfPedidoCancelamento.IdentificacaoNfse.Numero + "|" + Program.oParam.empresa, Program.globalManager);

				// The request XML is stored on the NFSe before signing, so it is kept even if
				// signing or sending then fails.
				tbNFSe.xmlCancelamento = NFSeServicos.GetXML(pedidoCancelamento);
				tbNFSe.Save(Program.globalManager);

				// A non-zero result means AssinaCancelamentoNFSe has already renamed the request
				// to ERRO<code>_<name>.
				int CodigoDoResultado = AssinaCancelamentoNFSe(arquivoXML);

				if (CodigoDoResultado == 0)
				{
					// The signed ass<name> copy is the one that gets sent.
					CancelarNfseResposta cancelaNFSeResposta = NFSeServicos.CancelarNfse(  
						new CancelarNfseEnvio(){ 
							Pedido = (tcPedidoCancelamento)NFSeServicos.CarregaXML_HD(Program.oParam.pastaEntrada + "ass" + arquivoXML, typeof(tcPedidoCancelamento))}
						, Program.oParam.modoOperacao);

					// A null item is turned into an exception, so the catch below renames the
					// request to ERRO_<name>.
					if (cancelaNFSeResposta.Item == null)
					{
						throw new Exception("Resposta de cancelamento enviada incorretamente pelo web service.");
					}

					if (cancelaNFSeResposta.Item.GetType() == typeof(ListaMensagemRetorno))
					{
						// The error text is this prefix followed by "code - message (correcao:
						// fix) | " for each message.
						string errosResposta = "Erro ao tentar cancelar uma NFSe: ";
						foreach (tcMensagemRetorno msg in ((ListaMensagemRetorno)cancelaNFSeResposta.Item).MensagemRetorno)
						{
							errosResposta += msg.Codigo + " - " + msg.Mensagem;

							if (!String.IsNullOrEmpty(msg.Correcao))
							{
								errosResposta += " (correcao: " + msg.Correcao + ")";
							}

							errosResposta += " | ";
						}

						tbNFSe.erroCancelamento = errosResposta;
						
						tbNFSe.xmlCancelamentoRetorno = NFSeServicos.GetXML((ListaMensagemRetorno)cancelaNFSeResposta.Item);
							
						tbNFSe.Save(Program.globalManager);

						if (File.Exists(Program.oParam.pastaEntrada + "ass" + arquivoXML))
							File.Delete(Program.oParam.pastaEntrada + "ass" + arquivoXML);

                        if (File.Exists(Program.oParam.pastaEntrada + "ERRO_" + arquivoXML))
                            File.Delete(Program.oParam.pastaEntrada + "ERRO_" + arquivoXML);
                        
                        // The refused request is parked as ERRO_<name> after its signed copy is
                        // removed.
                        File.Move(Program.oParam.pastaEntrada + arquivoXML, Program.oParam.pastaEntrada + "ERRO_" + arquivoXML);
                    }
					else
					{  
						// On success, the cancellation block is merged into the stored NFSe XML,
						// so later reads of xmlNFSe include it.
						tcCompNfse nfseCompleta = (tcCompNfse)NFSeServicos.CarregaXML_STR(tbNFSe.xmlNFSe, typeof(tcCompNfse));
						nfseCompleta.NfseCancelamento = (tcCancelamentoNfse)cancelaNFSeResposta.Item;

						tbNFSe.xmlNFSe = NFSeServicos.GetXML(nfseCompleta);
						tbNFSe.codigoSituacao = TipoCodigoSituacaoNFSe.Cancelada;
						tbNFSe.xmlCancelamentoRetorno = NFSeServicos.GetXML((tcCancelamentoNfse)cancelaNFSeResposta.Item);
							
						tbNFSe.Save(Program.globalManager);

						// The input request is deleted so the next scan does not send it again.
						File.Delete(Program.oParam.pastaEntrada + arquivoXML);

						cancelada = true;
					}
				}
				else
				{
					if (File.Exists(Program.oParam.pastaEntrada + "ERRO_" + arquivoXML))
					{
						File.Delete(Program.oParam.pastaEntrada + "ERRO_" + arquivoXML);
					}

					// The signing step has already moved the request to ERRO<code>_<name>, so this
					// check finds no file under the original name.
					if (File.Exists(Program.oParam.pastaEntrada + arquivoXML))
					{
						File.Move(Program.oParam.pastaEntrada + arquivoXML, Program.oParam.pastaEntrada + "ERRO_" + arquivoXML);
					}

					GravaLog("Erro ao tentar cancelar uma NFSe: Arquivo " + arquivoXML + " mal formatado.");
				}
			}
			catch(Exception e)
			{
				// Any exception, including a failed lookup or load, parks the request as
				// ERRO_<name> and drops its signed copy.
				if (File.Exists(Program.oParam.pastaEntrada + "ERRO_" + arquivoXML))
				{
					File.Delete(Program.oParam.pastaEntrada + "ERRO_" + arquivoXML);
				}

				if (File.Exists(Program.oParam.pastaEntrada + arquivoXML))
				{
					File.Move(Program.oParam.pastaEntrada + arquivoXML, Program.oParam.pastaEntrada + "ERRO_" + arquivoXML);
				}

				if (File.Exists(Program.oParam.pastaEntrada + "ass" + arquivoXML))
				{
					File.Delete(Program.oParam.pastaEntrada + "ass" + arquivoXML);
				}
							
				GravaLog(e.Message);
			}

            // A message box appears at the end of every call, so a scan over several files shows
            // several dialogs.
            if (cancelada)
            {
                MessageBox.Show("Cancelamento executado com sucesso !");
            }
            else
            {
                MessageBox.Show("Erro no Cancelamento, consulte o log do sistema. ");
            }
		}

		
		
		/// <summary>
		/// Busca os arquivos locais de cancelamento de NFSe
		/// </summary>
		public void BuscaArquivosCancelamentoNFSe()
		{
			DirectoryInfo diretorio = null;
			ArrayList listaArquivos = new ArrayList();

			// As in MontaListaRPSXml, a missing input folder is created first.
			if (!Directory.Exists(Program.oParam.pastaEntrada))
			{
				 diretorio = Directory.CreateDirectory(Program.oParam.pastaEntrada); 
			}
			else	
			{
				diretorio = new DirectoryInfo(Program.oParam.pastaEntrada);
			}

			if (diretorio != null)
			{
				string nomeArquivo;

				// Renamed results (ERRO_..., ERRO<code>_..., ass...) no longer start with
				// CancelaNFSe, so this pattern leaves them out.
				foreach (FileInfo arquivo in diretorio.GetFiles("CancelaNFSe*.xml"))
				{
					// "CancelaNFSe" is 11 characters, so this rebuilds the file's name with a
					// literal CancelaNFSe prefix.
					nomeArquivo = "CancelaNFSe" + arquivo.Name.Substring(11);

					CancelaNFSe(nomeArquivo);
				}
			}
		}


		/// <summary>
		/// Consulta as NFSes substituídas que ainda não têm a nota substituidora registrada, consulta cada uma
		/// no WebService e atualiza no banco de dados o XML e a nota substituidora.
		/// </summary>
		public void AtualizaXMLNotasSubstituidas()
		{
			try
			{
                var tbNFSeQry = new NFSeQry();
                tbNFSeQry.empresa = Program.oParam.empresa;
                // Selects this company's records that have the literal status string "-2" and the
                // substituidaPor_Vazio flag set.
                tbNFSeQry.codigoSituacao = "-2";
                tbNFSeQry.substituidaPor_Vazio = true;
                ArrayList tbNFSes = NFSeDAL.Instance.GetInstances(tbNFSeQry, Program.globalManager);
                
                tcCompNfse nfseCompleta;
				ConsultarNfseResposta nfseConsultada;

				foreach (NFSe tbNFSe in tbNFSes)
				{
					nfseCompleta = (tcCompNfse)NFSeServicos.CarregaXML_STR(tbNFSe.xmlNFSe, typeof(tcCompNfse));

					// Each note is queried by its number, using the provider identification from
					// its stored XML.
					nfseConsultada = NFSeServicos.ConsultarNfse(
						new ConsultarNfseEnvio
						{
							Prestador = nfseCompleta.Nfse.InfNfse.PrestadorServico.IdentificacaoPrestador,
							NumeroNfse = tbNFSe.numeroNFSe
						}, Program.oParam.modoOperacao);

					// Error responses are skipped without logging, and the record is left
					// unchanged.
					if (nfseConsultada.Item.GetType() != typeof(ListaMensagemRetorno))
					{
						nfseCompleta = ((ConsultarNfseRespostaListaNfse)nfseConsultada.Item).CompNfse;
						
						// The refreshed XML and the substituting note's number are saved on the
						// record.
						tbNFSe.xmlNFSe = NFSeServicos.GetXML(nfseCompleta);
						tbNFSe.substituidaPor = nfseCompleta.NfseSubstituicao.SubstituicaoNfse.NfseSubstituidora;
						tbNFSe.Save(Program.globalManager);
					}
				}
			}
			catch(Exception e)
			{
				GravaLog(e.Message);
			}
		}



        /// <summary>
        /// Aborta o envio do lote e as ocorrencias relativas aquele lote.
        /// </summary>
        /// <param name="oLote">Lote já selecionado pela chamada da tela.</param>
        public void AbortarEnvio(Lote oLote)
        {
            // The batch is marked Abortado first, then every RPS stored under its number for this
            // company.
            oLote.codigoSituacao = TipoCodigoSituacaoLote.Abortado;
            oLote.Save(Program.globalManager);

            RPSQry qryRPS = new RPSQry();
            qryRPS.empresa = Program.oParam.empresa;
            // The batch number is matched as text.
            qryRPS.numeroLote = oLote.numeroLote.ToString();
            ArrayList lista = RPSDAL.Instance.GetInstances(qryRPS, Program.globalManager);

            foreach (RPS r in lista)
            {
                r.codigoSituacao = TipoCodigoSituacaoRPS.Abortado;
                r.Save(Program.globalManager);
            }
        }
    }	
}
