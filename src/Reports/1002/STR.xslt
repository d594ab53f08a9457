<?xml version="1.0" encoding="utf-8"?>
<!-- Data-quality rules of report 1002 (STR), run on the saved STR XML. Writes one table row per
     finding; Position is the line of the failing element in that file (one start tag per line).
     Rules on records with children start their description with a 7-character prefix and the
     account number, then '#', then the message that the program maps to a workbook cell. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="xml" encoding="utf-8"/>
  <xsl:variable name="today" select="translate(document('Helper.xml')/Helper/Today, '-', '')"/>

  <xsl:template name="finding">
    <xsl:param name="text"/>
    <tr><td>Error</td><td>Data quality</td><td><xsl:value-of select="$text"/></td><td>Line:<xsl:value-of select="2 + count(ancestor::*) + count(preceding::*) + count(preceding::*[*])"/></td></tr>
  </xsl:template>

  <xsl:template name="account">
    <xsl:param name="text"/>
    <xsl:call-template name="finding"><xsl:with-param name="text" select="concat('AccNo: ', AccountNumber, '#', $text)"/></xsl:call-template>
  </xsl:template>

  <xsl:template match="/">
    <table border="1"><tr><th>Severity</th><th>Type</th><th>Description</th><th>Position</th></tr>
      <xsl:for-each select="Batch/BatchDate[translate(., '-', '') &gt; $today]">
        <xsl:call-template name="finding"><xsl:with-param name="text" select="'BatchDate should not be later than today'"/></xsl:call-template>
      </xsl:for-each>
      <xsl:for-each select="Batch/Report">
        <xsl:for-each select="SuspicionDetails/LEAInformed[. = 'Y' and not(../LEADetails)]">
          <xsl:call-template name="finding"><xsl:with-param name="text" select="'LEADetails should be given when LEAInformed is Y'"/></xsl:call-template>
        </xsl:for-each>
        <xsl:for-each select="Branch/BranchDetails/BranchAddress/PinCode[../CountryCode = 'IN' and (string-length(.) != 6 or translate(., '0123456789', '') != '')]">
          <xsl:call-template name="finding"><xsl:with-param name="text" select="'PinCode of an address in India should have 6 digits'"/></xsl:call-template>
        </xsl:for-each>
        <xsl:for-each select="AccountDetails/BranchRefNum[not(. = ../../Branch/BranchRefNum)]">
          <xsl:call-template name="finding"><xsl:with-param name="text" select="'BranchRefNum of an account should be one of the branches of its report'"/></xsl:call-template>
        </xsl:for-each>
        <xsl:for-each select="Transaction/AccountNumber[not(. = ../../AccountDetails/AccountNumber)]">
          <xsl:call-template name="finding"><xsl:with-param name="text" select="'AccountNumber of a transaction should be one of the accounts of its report'"/></xsl:call-template>
        </xsl:for-each>
        <xsl:for-each select="PersonDetails/Individual/PAN[substring(., 4, 1) != 'P']">
          <xsl:call-template name="finding"><xsl:with-param name="text" select="'The fourth letter of the PAN of an individual should be P'"/></xsl:call-template>
        </xsl:for-each>
        <xsl:for-each select="PersonDetails[LegalPerson and RelationFlag = 'A']">
          <xsl:if test="not(../PersonDetails[Individual and RelationFlag = 'B' and AccountNumber = current()/AccountNumber])">
            <xsl:call-template name="account"><xsl:with-param name="text">For every legal person with Relation flag as 'A' there should be at least one individual person record with Relation flag as 'B'(Authorised signatory)</xsl:with-param></xsl:call-template>
          </xsl:if>
        </xsl:for-each>
        <xsl:for-each select="AccountDetails">
          <xsl:variable name="trn" select="../Transaction[AccountNumber = current()/AccountNumber]"/>
          <xsl:if test="not(../PersonDetails[RelationFlag = 'A' and AccountNumber = current()/AccountNumber])">
            <xsl:call-template name="account"><xsl:with-param name="text" select="'Account should have at least one account holder'"/></xsl:call-template>
          </xsl:if>
          <xsl:if test="sum($trn[DebitCredit = 'C']/Amount) &gt; CumulativeCreditTurnover">
            <xsl:call-template name="account"><xsl:with-param name="text" select="'Transaction amount with DebitCredit flag set as C should be less than or equal to CumulativeCreditTurnover'"/></xsl:call-template>
          </xsl:if>
          <xsl:if test="sum($trn[DebitCredit = 'D']/Amount) &gt; CumulativeDebitTurnover">
            <xsl:call-template name="account"><xsl:with-param name="text" select="'Transaction amount with DebitCredit flag set as D should be less than or equal to CumulativeDebitTurnover'"/></xsl:call-template>
          </xsl:if>
          <xsl:if test="sum($trn[TransactionMode = 'C' and DebitCredit = 'C']/Amount) &gt; CumulativeCashDepositTurnover">
            <xsl:call-template name="account"><xsl:with-param name="text" select="'Cash transaction amount with DebitCredit flag set as C should be less than or equal to CumulativeCashDepositTurnover'"/></xsl:call-template>
          </xsl:if>
          <xsl:if test="sum($trn[TransactionMode = 'C' and DebitCredit = 'D']/Amount) &gt; CumulativeCashWithdrawalTurnover">
            <xsl:call-template name="account"><xsl:with-param name="text" select="'Cash transaction amount with DebitCredit flag set as D should be less than or equal to CumulativeCashWithdrawalTurnover'"/></xsl:call-template>
          </xsl:if>
        </xsl:for-each>
      </xsl:for-each>
    </table>
  </xsl:template>
</xsl:stylesheet>
